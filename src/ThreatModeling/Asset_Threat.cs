using IS_TMaRAS.Databases;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace IS_TMaRAS.ThreatModeling
{
    /// <summary>
    /// Класс-наблюдатель для угрозы актива: одна строка таблицы Asset_Threat и её уязвимости и сценарии
    /// </summary>
    public class Asset_Threat : INotifyPropertyChanged
    {
        string asset_Id;
        string asset_Name;
        string threat_Id;
        string threat_Name;
        string intruders;
        string consequences;
        string crit_lvl;
        string probability;
        int frequency;
        string significance;
        ObservableCollection<Asset_Threat_VulnScenario> vulnScenarios = new ObservableCollection<Asset_Threat_VulnScenario>();

        public string Asset_Id { get => asset_Id; set { asset_Id = value; OnPropertyChanged(); } }
        public string Asset_Name { get => asset_Name; set { asset_Name = value; OnPropertyChanged(); } }
        public string Threat_Id { get => threat_Id; set { threat_Id = value; OnPropertyChanged(); } }
        public string Threat_Name { get => threat_Name; set { threat_Name = value; OnPropertyChanged(); } }
        /// <summary>
        /// Intruders and consequences are held "; "-joined, as stored in the database.
        /// </summary>
        public string Intruders { get => intruders; set { intruders = value; OnPropertyChanged(); } }
        public string Consequences { get => consequences; set { consequences = value; OnPropertyChanged(); } }
        /// <summary>
        /// Критичность угрозы в % (0..100)
        /// </summary>
        public string Crit_lvl { get => crit_lvl; set { crit_lvl = value; OnPropertyChanged(); } }
        /// <summary>
        /// Вероятность угрозы (0..1)
        /// </summary>
        public string Probability { get => probability; set { probability = value; OnPropertyChanged(); } }
        /// <summary>
        /// Сколько раз угроза была реализована против актива
        /// </summary>
        public int Frequency { get => frequency; set { frequency = value; OnPropertyChanged(); } }
        /// <summary>
        /// Значимость актива (0..3)
        /// </summary>
        public string Significance { get => significance; set { significance = value; OnPropertyChanged(); } }
        public ObservableCollection<Asset_Threat_VulnScenario> VulnScenarios { get => vulnScenarios; set { vulnScenarios = value; OnPropertyChanged(); } }

        public Asset_Threat(string asset_Id, string asset_Name, string threat_Id, string threat_Name, string intruders, string consequences,
            string crit_lvl, string probability, int frequency, string significance)
        {
            Asset_Id = asset_Id;
            Asset_Name = asset_Name;
            Threat_Id = threat_Id;
            Threat_Name = threat_Name;
            Intruders = intruders;
            Consequences = consequences;
            Crit_lvl = crit_lvl;
            Probability = probability;
            Frequency = frequency;
            Significance = significance;
        }

        //Метод загрузки уязвимостей и сценариев угрозы актива из БД
        public void GetVulnScenarios()
        {
            SQLLiteDB_Connector DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            VulnScenarios = Asset_Threat_VulnScenario.ParseFromDataTable(DBconnector.GetRows("Asset_Threat_Vuln_Scenario", new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id" },
                new string[] { Asset_Id, Asset_Name, Threat_Id }, new List<string> { "Asset_Id", "Asset_Name", "Threat_Id" }));
        }

        //Метод преобразоания строки БД в объект вместе с его уязвимостями и сценариями
        public static Asset_Threat ParseFromDataRow(DataRow row)
        {
            object[] items = row.ItemArray;
            Asset_Threat asset_Threat = new Asset_Threat(items[0].ToString(), items[1].ToString(), items[2].ToString(), items[3].ToString(),
                items[4].ToString(), items[5].ToString(), items[6].ToString(), items[7].ToString(), int.Parse(items[8].ToString()), items[9].ToString());
            asset_Threat.GetVulnScenarios();
            return asset_Threat;
        }

        //Метод преобразоания набора строк БД в набор объектов
        public static ObservableCollection<Asset_Threat> ParseFromDataTable(DataTable dt)
        {
            ObservableCollection<Asset_Threat> res = new ObservableCollection<Asset_Threat>();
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
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        //Формирование массива и его значений для параметров запроса к БД для вставки объекта
        public List<string[]> ParamsForInsertSQL_query()
        {
            string[] columns = new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name", "@Intruders", "@Consequences", "@Crit_lvl", "@Probability", "@Frequency", "@Significance" };
            string[] colum_vals = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, Intruders, Consequences, Crit_lvl, Probability, Frequency.ToString(), Significance };
            return new List<string[]> { columns, colum_vals };
        }

        //Формирование массива и его значений для параметров запроса к БД для обновления объекта
        public List<string[]> ParamsForUpdateSQL_query()
        {
            string[] columns = new string[] { "@U_Asset_Id", "@U_Asset_Name", "@U_Threat_Id", "@U_Threat_Name", "@U_Intruders", "@U_Consequences", "@U_Crit_lvl", "@U_Probability", "@U_Frequency", "@U_Significance" };
            string[] colum_vals = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, Intruders, Consequences, Crit_lvl, Probability, Frequency.ToString(), Significance };
            return new List<string[]> { columns, colum_vals };
        }
    }
}
