/*
 * Holds the threat-modeling data for one asset and moves it through the database tables
 * Asset_Threat, Asset_Threat_Vuln_Scenario and Asset_Significance. Asset_Threat_VulnScenario is
 * one vulnerability-or-scenario row. It is built from a DataRow by column position and turned back
 * into parameter name and value arrays for queries. Its static methods recompute normalized
 * probabilities for a threat's rows and shift danger levels across all rows of an asset.
 * ThreatModeling_ViewModel keeps the selected tree node, its significance, its threats, and the
 * selected threat and row. Selecting a node loads its significance and threats; after each
 * database change the lists are re-read and the earlier selection is found again by key.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;


namespace IS_TMaRAS.ThreatModeling
{

    /// <summary>
    /// Класс-наблюдатель для сценарного анализа и оценки уязвимости актива
    /// </summary>
    public class Asset_Threat_VulnScenario : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the fourteen columns of one Asset_Threat_Vuln_Scenario row, wrapped
        /// by the properties below.
        /// </summary>
        string asset_Id;
        string asset_Name;
        string threat_Id;
        string threat_Name;
        string id_tactic_numValue;
        string nameValue;
        string vendor_techniqueValue;
        string vuln_or_Scenario;
        int d_parameter;
        int p_parameter;
        double statistic_Probability;
        double parameterized_Probability;
        int danger_lvl;
        int significance;

        public string Id_tactic_numValue { get => id_tactic_numValue; set { id_tactic_numValue = value; OnPropertyChanged(); } }
        public string NameValue { get => nameValue; set { nameValue = value; OnPropertyChanged(); } }
        public string Vendor_techniqueValue { get => vendor_techniqueValue; set { vendor_techniqueValue = value; OnPropertyChanged(); } }
        public string Vuln_or_Scenario { get => vuln_or_Scenario; set { vuln_or_Scenario = value; OnPropertyChanged(); } }
        public int D_parameter { get => d_parameter; set { d_parameter = value; OnPropertyChanged(); } }
        public int P_parameter { get => p_parameter; set { p_parameter = value; OnPropertyChanged(); } }
        public double Statistic_Probability { get => statistic_Probability; set { statistic_Probability = value; OnPropertyChanged(); } }
        public double Parameterized_Probability { get => parameterized_Probability; set { parameterized_Probability = value; OnPropertyChanged(); } }
        public string Asset_Id { get => asset_Id; set { asset_Id = value; OnPropertyChanged(); } }
        public string Asset_Name { get => asset_Name; set { asset_Name = value; OnPropertyChanged(); } }
        public string Threat_Id { get => threat_Id; set { threat_Id = value; OnPropertyChanged(); } }
        public string Threat_Name { get => threat_Name; set { threat_Name = value; OnPropertyChanged(); } }
        /// <summary>
        /// Unlike the other properties, these two setters raise no PropertyChanged. A bound view
        /// shows new values only after the rows are re-read, which UpdateSignificance does through
        /// the two Update methods of the view model.
        /// </summary>
        public int Danger_lvl { get => danger_lvl; set => danger_lvl = value; }
        public int Significance { get => significance; set => significance = value; }


        /// <summary>
        /// The arguments follow the table's column order as ParseFromDataRow reads it, with
        /// p_parameter before d_parameter. Each assignment goes through a property, and
        /// PropertyChanged has no subscribers yet during construction.
        /// </summary>
        public Asset_Threat_VulnScenario(string asset_Id, string asset_Name, string threat_Id, string threat_Name, string id_tactic_numValue, string nameValue, string vendor_techniqueValue, string vuln_or_Scenario,
            int p_parameter, int d_parameter, double statistic_Probability, double parameterized_Probability, int danger_Lvl, int significance)
        {
            Asset_Id = asset_Id;
            Asset_Name = asset_Name;
            Threat_Id = threat_Id;
            Threat_Name = threat_Name;
            Id_tactic_numValue = id_tactic_numValue;
            NameValue = nameValue;
            Vendor_techniqueValue = vendor_techniqueValue;
            Vuln_or_Scenario = vuln_or_Scenario;
            D_parameter = d_parameter;
            P_parameter = p_parameter;
            Statistic_Probability = statistic_Probability;
            Parameterized_Probability = parameterized_Probability;
            Danger_lvl = danger_Lvl;
            Significance = significance;
        }

        //метод для расчета вероятности использования уязвимости или сценария
        public static double[] ComputeParametrizedProbability(Asset_Threat asset_Threat, int p = 1)
        {
            //вспомогательная функция вычисления отрицательных значений
            int Qfunction(int am)
            {
                // Returns am when it is positive and 0 otherwise, so zero and negative differences
                // add nothing to a weight.
                if (am > 0)
                { return am; }
                else return 0;
            }

            // A new connector is created on each call. The rows read are every
            // Asset_Threat_Vuln_Scenario row matching the given threat's asset id, asset name and
            // threat id.
            SQLLiteDB_Connector DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");

            //Получаем сценарии и уязвимости для актива и угрозы
            ObservableCollection<Asset_Threat_VulnScenario> tactics_Techniques = ParseFromDataTable(DBconnector.GetRows("Asset_Threat_Vuln_Scenario", new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id" },
                new string[] { asset_Threat.Asset_Id, asset_Threat.Asset_Name, asset_Threat.Threat_Id }, new List<string> { "Asset_Id", "Asset_Name", "Threat_Id" }));
            //Вычисляем параметризованную вероятность для уязвимости и сценария
            double sum = 0;
            // One excess value is kept per row. Both loops walk the same collection in the same
            // order, so index j pairs a row with its excess.
            int[] sum_q_func = new int[tactics_Techniques.Count];
            int j = 0;
            //Вычисляем сумму для P
            foreach (Asset_Threat_VulnScenario tt1 in tactics_Techniques)
            {
                // Starting from 0 and comparing the row with every row, itself included, leaves
                // sum_q_func1 as this row's P+D minus the smallest P+D among all rows.
                int sum_q_func1 = 0;
                foreach (Asset_Threat_VulnScenario tt2 in tactics_Techniques)
                {
                    if ((tt1.P_parameter + tt1.D_parameter - tt2.P_parameter - tt2.D_parameter) > sum_q_func1)
                        sum_q_func1 = tt1.P_parameter + tt1.D_parameter - tt2.P_parameter - tt2.D_parameter;
                }
                // A row's weight is P+D plus p times its excess, and sum adds up all weights.
                // Example with p = 1 and two rows whose P+D are 3 and 5: the excesses are 0 and 2,
                // the weights 3 and 7, and sum is 10.
                sum += tt1.P_parameter + tt1.D_parameter + p * Qfunction(sum_q_func1);
                sum_q_func[j] = sum_q_func1;
                j++;
            }

            //Вычисляем нормированную P
            j = 0;
            var param_prob = new double[tactics_Techniques.Count];
            foreach (Asset_Threat_VulnScenario tt in tactics_Techniques)
            {
                // Dividing by sum scales the weights so they add up to 1; in the example the
                // results are 0.3 and 0.7. The numerator is an int and sum a double, so the
                // division is floating point. If every weight is 0, sum is 0 and each result is
                // NaN. With no rows both loops are skipped and an empty array is returned.
                param_prob[j] = (tt.P_parameter + tt.D_parameter + p * Qfunction(sum_q_func[j])) / sum;
                // The row's current parameter names and values from ParamsForInsertSQL_query are
                // passed together with the table's column names. Only Parameterized_Probability is
                // set, under @U_Parameterized_Probability, to the new value as a string. The
                // object tt itself keeps its old Parameterized_Probability.
                DBconnector.UpdateQuery("Asset_Threat_Vuln_Scenario", DBconnector.GetColumnNames("Asset_Threat_Vuln_Scenario").ToArray(),
                    tt.ParamsForInsertSQL_query()[0], tt.ParamsForInsertSQL_query()[1], new string[] { "Parameterized_Probability" }, new string[] { "@U_Parameterized_Probability" }, new string[] { param_prob[j].ToString() });
                j++;
            }
            // The array is in the order the rows were read. The database rows have already been
            // updated as a side effect.
            return param_prob;
        }

        //метод для обнолвения значения уязвимости в случае обновления значения важности актива
        public static void UpdateDangerLvl(string Asset_Id, string Asset_Name, int new_Significance)
        {
            // Works on every Asset_Threat_Vuln_Scenario row of the asset, across all of its
            // threats. The first value GetColumn returns is indexed and parsed without a check, so
            // a missing or non-numeric stored significance makes this method throw.
            SQLLiteDB_Connector DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");

            // The stored Significance of the asset is the old importance. Only the
            // difference is applied, so the danger level set on each row keeps its own offset: old
            // importance 2, new 5, Danger_lvl 4 becomes 7. This must run before Asset_Significance
            // is rewritten, or the difference would be 0.
            int sig = new_Significance - int.Parse(DBconnector.GetColumn("Asset_Significance", new string[] { "@Asset_Id", "@Asset_Name" }, new string[] { Asset_Id, Asset_Name }, "Significance")[0]);

            // Each row gets Danger_lvl shifted by sig and Significance set to new_Significance.
            // The row's current names and values from ParamsForInsertSQL_query are passed as the
            // key part of the update.
            foreach (Asset_Threat_VulnScenario tt in ParseFromDataTable(DBconnector.GetRows("Asset_Threat_Vuln_Scenario", new string[] { "@Asset_Id", "@Asset_Name" },
                new string[] { Asset_Id, Asset_Name }, new List<string> { "Asset_Id", "Asset_Name" })))
            {
                DBconnector.UpdateQuery("Asset_Threat_Vuln_Scenario", DBconnector.GetColumnNames("Asset_Threat_Vuln_Scenario").ToArray(),
                    tt.ParamsForInsertSQL_query()[0], tt.ParamsForInsertSQL_query()[1], new string[] { "Danger_lvl", "Significance" }, new string[] { "@U_Danger_lvl", "@U_Significance" },
                    new string[] { (tt.Danger_lvl + sig).ToString(), new_Significance.ToString() });
            }
        }

        //Метод преобразоания строки БД в объект с доаолнительными значениями
        public static Asset_Threat_VulnScenario ParseFromDataRow(DataRow row)
        {
            // Columns are read by position, 0 to 13, in the constructor's parameter order.
            // Positions 0 to 7 hold the ids and text, 8 holds P and 9 holds D. Positions 10 and 11
            // hold the two probabilities, and 12 and 13 the danger level and significance.
            // int.Parse and double.Parse throw FormatException when a cell's text is not a number.
            object[] items = row.ItemArray;
            return new Asset_Threat_VulnScenario(items[0].ToString(), items[1].ToString(), items[2].ToString(), items[3].ToString(),
                items[4].ToString(), items[5].ToString(), items[6].ToString(), items[7].ToString(), int.Parse(items[8].ToString()), int.Parse(items[9].ToString()), double.Parse(items[10].ToString()),
                double.Parse(items[11].ToString()), int.Parse(items[12].ToString()), int.Parse(items[13].ToString()));
        }

        //Метод преобразоания набора строк БД в набор объектов 
        public static ObservableCollection<Asset_Threat_VulnScenario> ParseFromDataTable(DataTable dt)
        {
            // Rows are added in the DataTable's order, so index-based callers such as
            // ComputeParametrizedProbability see the query's row order. An empty table gives an
            // empty collection.
            ObservableCollection<Asset_Threat_VulnScenario> res = new ObservableCollection<Asset_Threat_VulnScenario>();
            foreach (DataRow row in dt.Rows)
            {
                res.Add(ParseFromDataRow(row));
            }
            return res;
        }

        //Триггер событий при обновлении данных
        public event PropertyChangedEventHandler PropertyChanged;

        //Метод генерации триггера событий при обновлении данных
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            // The null check skips raising when no handler is attached. CallerMemberName fills
            // prop with the calling property's name, so the setters above pass nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

        }

        //Формирование массива и его значений для параметров запроса к БД для вставки объекта
        public List<string[]> ParamsForInsertSQL_query()
        {
            // Returns two arrays, names at index 0 and values at index 1, matched position for
            // position in the table's column order, with P before D. Numbers are converted with
            // ToString, so they use the current culture's format.
            string[] columns = new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name", "@Id_tactic_numValue", "@NameValue", "@Vendor_techniqueValue", "@Vuln_or_Scenario", "@P_parameter", "@D_parameter", "@Statistic_Probability", "@Parameterized_Probability", "@Danger_lvl", "@Significance" };
            string[] colum_vals = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, Id_tactic_numValue, NameValue, Vendor_techniqueValue, Vuln_or_Scenario, P_parameter.ToString(), D_parameter.ToString(), Statistic_Probability.ToString(), Parameterized_Probability.ToString(), Danger_lvl.ToString(), Significance.ToString() };
            return new List<string[]> { columns, colum_vals };
        }

        //Формирование массива и его значений для параметров запроса к БД для обновления объекта
        public List<string[]> ParamsForUpdateSQL_query()
        {
            // The same values as ParamsForInsertSQL_query, under @U_ names. The UpdateQuery calls
            // in this file use that prefix for the values being set.
            string[] columns = new string[] { "@U_Asset_Id", "@U_Asset_Name", "@U_Threat_Id", "@U_Threat_Name", "@U_Id_tactic_numValue", "@U_NameValue", "@U_Vendor_techniqueValue", "@U_Vuln_or_Scenario", "@U_P_parameter", "@U_D_parameter", "@U_Statistic_Probability", "@U_Parameterized_Probability", "@U_Danger_lvl", "@U_Significance" };
            string[] colum_vals = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, Id_tactic_numValue, NameValue, Vendor_techniqueValue, Vuln_or_Scenario, P_parameter.ToString(), D_parameter.ToString(), Statistic_Probability.ToString(), Parameterized_Probability.ToString(), Danger_lvl.ToString(), Significance.ToString() };
            return new List<string[]> { columns, colum_vals };
        }
    }


    // View-Model для работы с активами под вкладкой моделирования угроз
    public class ThreatModeling_ViewModel : InformationAssets_ViewModel
    {
        /// <summary>
        /// Holds the selected node's Significance from Asset_Significance after a node is selected.
        /// It reaches the database only through UpdateSignificance.
        /// </summary>
        int significance;
        TreeNode selectedNode;
        Asset_Threat selected_Asset_Threat;
        Asset_Threat_VulnScenario selected_Asset_Threat_VulnScenario;
        bool significanceEnable;
        /// <summary>
        /// Assigning a node drives the whole view. A null node disables the significance control
        /// and returns before any database access, leaving Asset_Threats as it was. Otherwise the
        /// node's significance is loaded or created, its field list and delete permission are set,
        /// and its threats are loaded. Selected_Asset_Threat and Selected_Asset_Threat_VulnScenario
        /// are not reset here.
        /// </summary>
        public TreeNode SelectedNode { get => selectedNode; 
            set 
            { 
                selectedNode = value;
                if (SelectedNode == null)
                {
                    SignificanceEnable = false;
                    OnPropertyChanged();
                    return;
                }
                else
                {
                    SignificanceEnable = true;
                }
                //Получаем важность узла
                try
                {
                    // If indexing GetColumn's result at [0] raises ArgumentOutOfRangeException,
                    // the catch inserts a row with significance 0 for this node and uses 0, so
                    // later reads of that row find one. A FormatException from int.Parse is not
                    // caught and leaves the setter.
                    Significance = int.Parse(DBconnector.GetColumn("Asset_Significance", new string[] { "@Asset_Id", "@Asset_Name" }, new string[] { SelectedNode.Id, SelectedNode.Name }, "Significance")[0]);
                }
                catch (ArgumentOutOfRangeException)
                {
                    DBconnector.InsertRowQuery("Asset_Significance", new string[] { "@Asset_Id", "@Asset_Name", "@Asset_Significance"}, 
                        new string[] { SelectedNode.Id, SelectedNode.Name, "0"});
                    Significance = 0;
                }

                //Устанавливаем значения полей для редактирования узла        
                    switch (SelectedNode.NodeType())
                {
                        // NodeType has four handled values. For any other value,
                        // SelectedNodeField_Values and DeleteEnabled keep what the previous node
                        // set. Deleting is enabled only for information resources and software.
                        case "Employee":
                            // Each case pairs a table's column names with the node object's values
                            // at index 1 of its ParamsForInsertSQL_query, so both must list the
                            // columns in the same order.
                            SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("Employees").ToArray(), SelectedNode.Employee.ParamsForInsertSQL_query()[1]);
                            DeleteEnabled = false;
                            break;
                        case "MaterialResource":
                            SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("MaterialResources").ToArray(), SelectedNode.MaterialResource.ParamsForInsertSQL_query()[1]);
                            DeleteEnabled = false;
                            break;
                        case "InformationResource":
                            SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("Resources").ToArray(), SelectedNode.InformationResource.ParamsForInsertSQL_query()[1]);
                            DeleteEnabled = true;
                            break;
                        case "Software":
                            SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("SoftwareAssets").ToArray(), SelectedNode.Software.ParamsForInsertSQL_query()[1]);
                            DeleteEnabled = true;
                            break;
                }

                        

                //Получаем угрозы для выбранного актива
                Asset_Threats = Asset_Threat.ParseFromDataTable(DBconnector.GetRows("Asset_Threat", new string[] { "@Id", "@Name" }, new string[] { SelectedNode.Get_ID_Name()[0], SelectedNode.Get_ID_Name()[1] }));
                // Raised only after the significance, fields and threats are all set.
                OnPropertyChanged();
            } 
        }

        public Asset_Threat Selected_Asset_Threat { get => selected_Asset_Threat; set { selected_Asset_Threat = value; OnPropertyChanged(); } }
        public Asset_Threat_VulnScenario Selected_Asset_Threat_VulnScenario { get => selected_Asset_Threat_VulnScenario; set { selected_Asset_Threat_VulnScenario = value; OnPropertyChanged(); } }

        //Конструктор View-Model
        public ThreatModeling_ViewModel()
        {
            // DBconnector is used by the instance methods below that query the database; the
            // static methods of Asset_Threat_VulnScenario open their own.
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db"); //Инициализируем соединение с БД
            //получаем список активов верхний и под вкладкой
            Nodes = GetTree(TreeViewType);
            Second_Nodes = GetTree(!TreeViewType);
        }

        //Метод обновления угроз в списке угроз для выбранного узла
        public void UpdateSelectedAsset_Threats()
        {   bool isSelected = Selected_Asset_Threat == null ? false : true;
            // The selected threat's key is copied before the reload because Asset_Threats is
            // replaced by a new collection. The selection is then found again by asset id, asset
            // name and threat id. Without a match, Selected_Asset_Threat keeps the object it held
            // before.
            string nodeId = "", nodeName = "", s_ThreatId = "";
            if (isSelected)
            {
                nodeId = Selected_Asset_Threat.Asset_Id;
                nodeName = Selected_Asset_Threat.Asset_Name;
                s_ThreatId = Selected_Asset_Threat.Threat_Id;
            }
            // SelectedNode must not be null here, since Get_ID_Name is called on it.
            Asset_Threats = Asset_Threat.ParseFromDataTable(DBconnector.GetRows("Asset_Threat", new string[] { "@Id", "@Name" }, new string[] { SelectedNode.Get_ID_Name()[0], SelectedNode.Get_ID_Name()[1] }));
            if (isSelected)
            {
                foreach (Asset_Threat threat in Asset_Threats)
                {
                    if (threat.Asset_Id == nodeId && threat.Asset_Name == nodeName && threat.Threat_Id == s_ThreatId)
                    {
                        Selected_Asset_Threat = threat;
                        break;
                    }
                }    
            }
        }

        //Метод обновления уязвимостей и сценариев для выбранной угрозы
        public void UpdateSelectedAsset_ThreatVulnScenarios()
        {

            // Works the same way for the selected row, keyed by asset id, asset name, threat id,
            // Id_tactic_numValue and Vuln_or_Scenario. Selected_Asset_Threat must not be null;
            // UpdateSignificance checks this before calling.
            int isSelected = Selected_Asset_Threat_VulnScenario == null ? 0 : 1;
            string nodeId = "", nodeName = "", s_ThreatId = "", selVal = "", selEl = "";
            if (isSelected != 0)
            {
                nodeId = Selected_Asset_Threat_VulnScenario.Asset_Id;
                nodeName = Selected_Asset_Threat_VulnScenario.Asset_Name;
                s_ThreatId = Selected_Asset_Threat_VulnScenario.Threat_Id;
                selVal = Selected_Asset_Threat_VulnScenario.Id_tactic_numValue;
                selEl = Selected_Asset_Threat_VulnScenario.Vuln_or_Scenario;
            }
            // GetVulnScenarios runs on the current Selected_Asset_Threat, which
            // UpdateSelectedAsset_Threats may just have replaced. The search below reads that
            // object's VulnScenarios.
            Selected_Asset_Threat.GetVulnScenarios();
            if (isSelected != 0)
            {
                foreach (Asset_Threat_VulnScenario el in Selected_Asset_Threat.VulnScenarios)
                {
                    if (el.Asset_Id == nodeId && el.Asset_Name == nodeName && el.Threat_Id == s_ThreatId && el.Id_tactic_numValue == selVal && el.Vuln_or_Scenario == selEl)
                    {
                        Selected_Asset_Threat_VulnScenario = el;
                        break;
                    }
                }
            }
        }


        public int Significance
        { 
            get => significance;
            set 
            {
                significance = value;
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// Starts as an empty collection, not null, before any node is selected. Each reload
        /// replaces the whole collection and raises PropertyChanged.
        /// </summary>
        ObservableCollection<Asset_Threat> asset_Threats = new ObservableCollection<Asset_Threat>();
        public ObservableCollection<Asset_Threat> Asset_Threats { get => asset_Threats; 
            set 
            {
                asset_Threats = value; OnPropertyChanged();
            } 
        }

        public bool SignificanceEnable { get => significanceEnable; 
            set 
            { 
                significanceEnable = value;
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// Does nothing without a selected node. UpdateDangerLvl reads the old importance from
        /// Asset_Significance, so that table is written last, and the Asset_Threat rows get the new
        /// value in between. The threat list, and the row list when a threat is selected, are then
        /// re-read, because changes to Danger_lvl are not announced by the existing objects.
        /// </summary>
        public void UpdateSignificance()
        {
            if (SelectedNode != null)
            {
                //Обновить данные об уязвимостях и сценариях используемых техник
                Asset_Threat_VulnScenario.UpdateDangerLvl(SelectedNode.Id, SelectedNode.Name, Significance);
                //Обновить значение значимости актива в БД
                DBconnector.UpdateQuery("Asset_Threat", new string[] { "Asset_Id", "Asset_Name" }, new string[] { "@AssetId", "@AssetName" },
                    new string[] { SelectedNode.Id, SelectedNode.Name }, new string[] { "Significance" }, new string[] { "@Significance" }, new string[] { Significance.ToString() });

                UpdateSelectedAsset_Threats();
                if (Selected_Asset_Threat != null)
                {
                    UpdateSelectedAsset_ThreatVulnScenarios();
                }

                //Обновить значение значимости актива в БД Asset_Significance
                DBconnector.UpdateQuery("Asset_Significance", new string[] { "Asset_Id","Asset_Name" }, new string[] { "@Asset_Id", "@Asset_Name" },
                    new string[] { SelectedNode.Id, SelectedNode.Name }, new string[] { "Significance" }, new string[] { "@Significance" }, new string[] { Significance.ToString() });
            }
        }
        
        /// <summary>
        /// Deletes the selected row, keyed by all fourteen of its current values, then drops it
        /// from the selected threat's list. Returns false when nothing is selected or when anything
        /// inside throws, including the removal. Returns true otherwise, even when DeleteQuery
        /// reports false and the list is left unchanged.
        /// </summary>
        public bool Delete_VulnScemario()
        {
            if (Selected_Asset_Threat_VulnScenario == null) return false;
            try
            {
                if (DBconnector.DeleteQuery("Asset_Threat_Vuln_Scenario", Selected_Asset_Threat_VulnScenario.ParamsForInsertSQL_query()[0], Selected_Asset_Threat_VulnScenario.ParamsForInsertSQL_query()[1]))
                {
                    //Обновляем текущий выбранный актив и его угрозы
                    Selected_Asset_Threat.VulnScenarios.Remove(Selected_Asset_Threat_VulnScenario);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when nothing is selected or on any exception. Returns true otherwise, even
        /// when DeleteQuery reports false and neither the related rows nor the list entry are
        /// removed.
        /// </summary>
        public bool DeleteThreat()
        {
            if (Selected_Asset_Threat == null) return false;
            try
            {
                if (DBconnector.DeleteQuery("Asset_Threat", Selected_Asset_Threat.ParamsForInsertSQL_query()[0], Selected_Asset_Threat.ParamsForInsertSQL_query()[1]))
                {
                    // With the threat its vulnerabilities and scenarios are deleted too, matched by
                    // asset id, asset name and threat id. This runs before Remove, because the
                    // grid's binding clears Selected_Asset_Threat when the item leaves the list.
                    DBconnector.DeleteQuery("Asset_Threat_Vuln_Scenario", new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id" },
                        new string[] { Selected_Asset_Threat.Asset_Id, Selected_Asset_Threat.Asset_Name, Selected_Asset_Threat.Threat_Id }, new List<string> { "Asset_Id", "Asset_Name", "Threat_Id" });
                    //Обновляем текущий выбранный актив и его угрозы
                    Asset_Threats.Remove(Selected_Asset_Threat);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
