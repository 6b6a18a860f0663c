/*
 * Backs the window that either adds a threat to an asset node or edits one existing Asset_Threat
 * row. In adding mode the user enters Threat_Id and FindThreat looks it up in ThreatsList, filling
 * the name and the possible intruders and consequences. AddIntruder and AddConsequence copy the
 * current selections into the chosen lists. AddThreat and UpdateThreat both run CheckFields first,
 * then either insert a new row or replace the old row's values. foundThreatId links FindThreat to
 * CheckFields, so a Threat_Id typed after the last search is rejected until it is searched again.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace IS_TMaRAS.ThreatModeling
{
    /// <summary>
    /// View-Model окна добавления и изменения угрозы актива
    /// </summary>
    public class AddThreat_ViewModel : INotifyPropertyChanged
    {
        SQLLiteDB_Connector DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
        /// <summary>
        /// The asset node whose Id and Name key the new row in adding mode and the duplicate check
        /// in CheckFields.
        /// </summary>
        TreeNode calledNode;
        /// <summary>
        /// Saved as the row's Significance through ToString in ParseFromFields.
        /// </summary>
        int significance;
        /// <summary>
        /// The threat row being edited; null in adding mode.
        /// </summary>
        Asset_Threat asset_Threat;
        /// <summary>
        /// Id of the threat last found in ThreatsList, so a changed Threat_Id must be found again.
        /// </summary>
        string foundThreatId;

        string threat_Id = "";
        string threat_Name = "";
        string crit_lvl = "";
        string probability = "";
        string frequency = "";
        /// <summary>
        /// The Possible lists hold what FindThreat offers; Intruders and Consequences hold the
        /// user's picks, joined with "; " when saved.
        /// </summary>
        ObservableCollection<string> possibleIntruders = new ObservableCollection<string>();
        ObservableCollection<string> intruders = new ObservableCollection<string>();
        ObservableCollection<string> possibleConsequences = new ObservableCollection<string>();
        ObservableCollection<string> consequences = new ObservableCollection<string>();
        string selectedPossibleIntruder;
        string selectedPossibleConsequence;

        /// <summary>
        /// Set only by the constructors. It decides whether CheckFields demands a found threat and
        /// runs the duplicate check.
        /// </summary>
        public bool AddingMode { get; }

        //Конструктор для добавления угрозы
        public AddThreat_ViewModel(TreeNode calledNode, int significance)
        {
            this.calledNode = calledNode;
            this.significance = significance;
            AddingMode = true;
        }

        /// <summary>
        /// Editing mode: the fields are filled from the row and the threat itself stays fixed.
        /// The possible intruders and consequences are looked up again in ThreatsList.
        /// </summary>
        public AddThreat_ViewModel(TreeNode calledNode, int significance, Asset_Threat asset_Threat)
        {
            this.calledNode = calledNode;
            this.significance = significance;
            this.asset_Threat = asset_Threat;
            AddingMode = false;
            Threat_Id = asset_Threat.Threat_Id;
            // Has to run after Threat_Id is set and before Threat_Name, because FindThreat
            // overwrites Threat_Name with the ThreatsList name or "". The stored name assigned
            // next therefore wins.
            FindThreat();
            Threat_Name = asset_Threat.Threat_Name;
            // Split on "; " undoes the join used when the row was saved
            Intruders = new ObservableCollection<string>(asset_Threat.Intruders.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries));
            Consequences = new ObservableCollection<string>(asset_Threat.Consequences.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries));
            Crit_lvl = asset_Threat.Crit_lvl;
            Probability = asset_Threat.Probability;
            // Kept as text for the input box; CheckFields and ParseFromFields parse it back to an
            // int.
            Frequency = asset_Threat.Frequency.ToString();
        }

        /// <summary>
        /// Each setter raises PropertyChanged under its own property name through CallerMemberName.
        /// </summary>
        public string Threat_Id { get => threat_Id; set { threat_Id = value; OnPropertyChanged(); } }
        public string Threat_Name { get => threat_Name; set { threat_Name = value; OnPropertyChanged(); } }
        public string Crit_lvl { get => crit_lvl; set { crit_lvl = value; OnPropertyChanged(); } }
        public string Probability { get => probability; set { probability = value; OnPropertyChanged(); } }
        public string Frequency { get => frequency; set { frequency = value; OnPropertyChanged(); } }
        /// <summary>
        /// FindThreat replaces these collections as a whole, so it is the setter's notification
        /// that makes the view show the new list.
        /// </summary>
        public ObservableCollection<string> PossibleIntruders { get => possibleIntruders; set { possibleIntruders = value; OnPropertyChanged(); } }
        public ObservableCollection<string> Intruders { get => intruders; set { intruders = value; OnPropertyChanged(); } }
        public ObservableCollection<string> PossibleConsequences { get => possibleConsequences; set { possibleConsequences = value; OnPropertyChanged(); } }
        public ObservableCollection<string> Consequences { get => consequences; set { consequences = value; OnPropertyChanged(); } }
        public string SelectedPossibleIntruder { get => selectedPossibleIntruder; set { selectedPossibleIntruder = value; OnPropertyChanged(); } }
        public string SelectedPossibleConsequence { get => selectedPossibleConsequence; set { selectedPossibleConsequence = value; OnPropertyChanged(); } }

        /// <summary>
        /// Looks Threat_Id up in ThreatsList (whole-value match). Found: fills the name, the
        /// possible intruders and consequences and returns true. Not found: clears them.
        /// </summary>
        public bool FindThreat()
        {
            // An empty table has zero rows, so an empty Threat_Id falls into the not-found branch
            // below.
            DataTable dt = new DataTable();
            // An empty value would drop the only condition and return every threat
            if (!Threat_Id.Equals(""))
                dt = DBconnector.GetRows("ThreatsList", new string[] { "@Threat_Id" }, new string[] { Threat_Id }, new List<string> { "Идентификатор УБИ" });
            if (dt.Rows.Count == 0)
            {
                foundThreatId = null;
                Threat_Name = "";
                PossibleIntruders = new ObservableCollection<string>();
                PossibleConsequences = new ObservableCollection<string>();
                return false;
            }
            // Columns are read by position: 1 is the name, 3 the sources, and 5 to 7 are "1"/other
            // flags. Example: flags "1","0","1" offer the confidentiality and availability
            // consequences.
            object[] items = dt.Rows[0].ItemArray;
            foundThreatId = Threat_Id;
            Threat_Name = items[1].ToString();
            // Источники разбиваются как в FSTEC_Threats_ViewModel.GetSplitSources: по "; ", куски короче 2 символов отбрасываются
            PossibleIntruders = new ObservableCollection<string>(items[3].ToString().Split("; ").Where(s => s.Length >= 2));
            ObservableCollection<string> possible = new ObservableCollection<string>();
            if (items[5].ToString() == "1") possible.Add("Нарушение конфиденциальности");
            if (items[6].ToString() == "1") possible.Add("Нарушение целостности");
            if (items[7].ToString() == "1") possible.Add("Нарушение доступности");
            PossibleConsequences = possible;
            return true;
        }

        //Добавление выбранного нарушителя
        public void AddIntruder()
        {
            // The Contains check keeps the chosen list free of duplicates. A null selection means
            // nothing is picked and is ignored.
            if (SelectedPossibleIntruder != null && !Intruders.Contains(SelectedPossibleIntruder))
                Intruders.Add(SelectedPossibleIntruder);
        }

        //Добавление выбранного последствия
        public void AddConsequence()
        {
            if (SelectedPossibleConsequence != null && !Consequences.Contains(SelectedPossibleConsequence))
                Consequences.Add(SelectedPossibleConsequence);
        }

        /// <summary>
        /// Returns the message for the user, or null when the fields are valid. In adding mode the
        /// threat must be found and must not be on the asset yet.
        /// </summary>
        public string CheckFields()
        {
            // Example: search "X1" successfully, then change the id to "X2" without searching
            // again, and this message is returned. Editing mode skips the check because the threat
            // is fixed.
            if (AddingMode && (foundThreatId == null || !Threat_Id.Equals(foundThreatId)))
                return "Найдите угрозу";
            double value;
            // Parsing follows the current culture's decimal separator. Both bounds are inclusive,
            // so 0 and 100 pass.
            if (!double.TryParse(Crit_lvl, out value) || value < 0 || value > 100)
                return "Введите критичность от 0 до 100";
            if (!double.TryParse(Probability, out value) || value < 0 || value > 1)
                return "Введите вероятность от 0 до 1";
            int count;
            // This check is what makes int.Parse in ParseFromFields succeed later.
            if (!int.TryParse(Frequency, out count) || count < 0)
                return "Введите частоту реализации целым числом";
            // Matches asset id, asset name and threat id together. Editing mode skips it because
            // the edited row would always match itself.
            if (AddingMode && DBconnector.GetRows("Asset_Threat", new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id" },
                new string[] { calledNode.Id, calledNode.Name, Threat_Id }, new List<string> { "Asset_Id", "Asset_Name", "Threat_Id" }).Rows.Count > 0)
                return "Угроза уже добавлена для актива";
            return null;
        }

        //Формирование угрозы актива из полей
        Asset_Threat ParseFromFields(string asset_Id, string asset_Name, string threat_Id, string threat_Name)
        {
            // The "; " join is the form the editing constructor splits again. int.Parse here
            // throws on bad text, so call this only after CheckFields has returned null.
            return new Asset_Threat(asset_Id, asset_Name, threat_Id, threat_Name, string.Join("; ", Intruders), string.Join("; ", Consequences),
                Crit_lvl, Probability, int.Parse(Frequency), significance.ToString());
        }

        public bool AddThreat()
        {
            string error = CheckFields();
            if (error != null)
            {
                MessageBox.Show(error);
                return false;
            }
            // Index 0 holds the parameter names and index 1 the values, in the same order.
            var QueryArgs = ParseFromFields(calledNode.Id, calledNode.Name, Threat_Id, Threat_Name).ParamsForInsertSQL_query();
            return DBconnector.InsertRowQuery("Asset_Threat", QueryArgs[0], QueryArgs[1]);
        }

        public bool UpdateThreat()
        {
            string error = CheckFields();
            if (error != null)
            {
                MessageBox.Show(error);
                return false;
            }
            // The values as loaded identify the row to replace. The new values go in under the
            // "@U_" names. Threat id and name are taken from the edited row, so an edit never
            // changes which threat the row refers to.
            var QueryArgs_Old = asset_Threat.ParamsForInsertSQL_query();
            var QueryArgs_New = ParseFromFields(asset_Threat.Asset_Id, asset_Threat.Asset_Name, asset_Threat.Threat_Id, asset_Threat.Threat_Name).ParamsForUpdateSQL_query();
            return DBconnector.UpdateQuery("Asset_Threat", QueryArgs_Old[0], QueryArgs_Old[1], QueryArgs_New[0], QueryArgs_New[1]);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
