/*
 * Holds the editable settings of a fuzzy risk model with three input variables: threat,
 * vulnerability and asset value. It loads them from a database and saves them back through
 * SQLLiteDB_Connector. Each variable has a display name, a level count and a list of
 * AccessorFunction rows. Setting a level count replaces that variable's list with blank functions
 * and regenerates the whole Rule table from all three lists. The constructor reads the stored
 * settings or falls back to three levels, then builds the rules. SaveSettings checks every
 * function's parameters before it rewrites the three settings tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows;
using IS_TMaRAS.Databases;

namespace IS_TMaRAS.Risks
{
    public class FuzzyRiskSettings_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor. Every read and write in this class goes through this one
        /// connector.
        /// </summary>
        SQLLiteDB_Connector dBconnector;
        public string ThreatVariable { get { return threatVariable; } set { threatVariable = value; OnPropertyChanged("ThreatVariable"); } }
        /// <summary>
        /// Any change to the level count throws away the current threat functions, edited
        /// parameters included. It then regenerates Rules from all three lists. Setting "4" gives
        /// four blank triangular functions named by LvlName.
        /// </summary>
        public string ThreatLvlNumber { get { return threatLvlNumber; } set { threatLvlNumber = value; ThreatAccessorFunctions = AccessorFunction.GetAccessorList("Threat",ThreatLvlNumber); Rules = Rule.GenerateRules(ThreatAccessorFunctions, VulnAccessorFunctions, ValueAccessorFunctions); OnPropertyChanged("ThreatLvlNumber"); } }
        public string VulnVariable { get { return vulnVariable; } set { vulnVariable = value; OnPropertyChanged("VulnVariable"); } }
        /// <summary>
        /// Same rebuild as ThreatLvlNumber, applied to the vulnerability list. Rules are
        /// regenerated from all three lists.
        /// </summary>
        public string VulnLvlNumber { get { return vulnLvlNumber; } set { vulnLvlNumber = value; VulnAccessorFunctions = AccessorFunction.GetAccessorList("Vuln", VulnLvlNumber); Rules = Rule.GenerateRules(ThreatAccessorFunctions, VulnAccessorFunctions, ValueAccessorFunctions); OnPropertyChanged("VulnLvlNumber"); } }
        public string ValueVariable { get { return valueVariable; } set { valueVariable = value; OnPropertyChanged("ValueVariable"); } }
        /// <summary>
        /// Same rebuild as ThreatLvlNumber, applied to the asset value list. Rules are regenerated
        /// from all three lists.
        /// </summary>
        public string ValueLvlNumber { get { return valueLvlNumber; } set { valueLvlNumber = value; ValueAccessorFunctions = AccessorFunction.GetAccessorList("Value", ValueLvlNumber); Rules = Rule.GenerateRules(ThreatAccessorFunctions,VulnAccessorFunctions, ValueAccessorFunctions); OnPropertyChanged("ValueLvlNumber"); } }
        public ObservableCollection<AccessorFunction> ThreatAccessorFunctions { get { return threatAccessorFunctions; } set { threatAccessorFunctions = value; OnPropertyChanged("ThreatAccessorFunctions"); } }
        public ObservableCollection<AccessorFunction> VulnAccessorFunctions { get { return vulnAccessorFunctions; } set { vulnAccessorFunctions = value; OnPropertyChanged("VulnAccessorFunctions"); } }
        public ObservableCollection<AccessorFunction> ValueAccessorFunctions { get { return valueAccessorFunctions; } set { valueAccessorFunctions = value; OnPropertyChanged("ValueAccessorFunctions"); } }

        /// <summary>
        /// Choices offered for a function's type. These two strings must match the literals
        /// compared in SaveSettings and in the AccessorFunctionType setter, or validation and the
        /// Param_d reset are skipped.
        /// </summary>
        public List<string> AccessorFunctionTypes = new List<string>() { "треугольная", "трапециевидная" };

        string threatVariable = "";
        string threatLvlNumber = "";
        ObservableCollection<AccessorFunction> threatAccessorFunctions = new ObservableCollection<AccessorFunction>();
        string vulnVariable = "";
        string vulnLvlNumber = "";
        ObservableCollection<AccessorFunction> vulnAccessorFunctions = new ObservableCollection<AccessorFunction>();
        string valueVariable = "";
        string valueLvlNumber = "";
        ObservableCollection<AccessorFunction> valueAccessorFunctions = new ObservableCollection<AccessorFunction>();
        /// <summary>
        /// Holds the rule table that is bound for display. SaveSettings writes it to
        /// FuzzyLogicRules.
        /// </summary>
        ObservableCollection<Rule> rules = new ObservableCollection<Rule>();

        public SQLLiteDB_Connector DBconnector { get => dBconnector; set => dBconnector = value; }
        public ObservableCollection<Rule> Rules { get => rules; set { rules = value;OnPropertyChanged("Rules"); } }

        public FuzzyRiskSettings_ViewModel()
        {
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            // Whether any functions are stored decides between defaults and loading. Setting "3"
            // through each setter builds three blank functions per variable.
            if (AccessorFunction.ParseFromDataTable(DBconnector.GetTable("FuzzyLogicAccessorFunctions")).Count == 0)
            {
                ThreatLvlNumber = "3";
                VulnLvlNumber = "3";
                ValueLvlNumber = "3";
            }
            else
            {
                // The level counts are assigned first because their setters replace the lists. If
                // the stored functions were loaded before this, the setters would wipe them.
                // GetRow returns an array, and [0] takes its first value.
                ThreatLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Threat", "LvlNumber")[0];
                VulnLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Vuln", "LvlNumber")[0];
                ValueLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Value", "LvlNumber")[0];

                // Fresh collections drop the blank functions that the level setters just created,
                // so the list holds only stored rows.
                ThreatAccessorFunctions = new ObservableCollection<AccessorFunction>();
                VulnAccessorFunctions = new ObservableCollection<AccessorFunction>();
                ValueAccessorFunctions = new ObservableCollection<AccessorFunction>();

                foreach (var af in AccessorFunction.ParseFromDataTable(DBconnector.GetTable("FuzzyLogicAccessorFunctions")))
                {
                    // Rows whose Variable_type is not one of the three known values are read but
                    // ignored.
                    switch (af.Variable_type)
                    {
                        case "Threat":
                            ThreatAccessorFunctions.Add(af);
                            break;
                        case "Vuln":
                            VulnAccessorFunctions.Add(af);
                            break;
                        case "Value":
                            ValueAccessorFunctions.Add(af);
                            break;
                        default:
                            break;
                    }
                }
            }
            // When this lookup yields null, default display names are used. Otherwise each name is
            // read from its own settings row.
            if (DBconnector.GetRow("FuzzyLogicSettings", "Type", "", "Type")[0] == null)
            {
                ThreatVariable = "Критичность";
                VulnVariable = "Вероятность (статистич.)";
                ValueVariable = "Значимость актива";
            }
            else
            {
                ThreatVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Threat", "Variable")[0];
                VulnVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Vuln", "Variable")[0];
                ValueVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Value", "Variable")[0];
            }
            // The rules built inside the level setters used blank lists. Rebuilding here makes
            // them reflect the final, possibly loaded, functions.
            Rules = Rule.GenerateRules(ThreatAccessorFunctions, VulnAccessorFunctions, ValueAccessorFunctions);
        }

        /// <summary>
        /// Returns false after showing a message for the first invalid function it finds. All three
        /// lists are checked before any table is cleared, so invalid input leaves the database
        /// untouched.
        /// </summary>
        public bool SaveSettings()
        {
            foreach (var accf in ThreatAccessorFunctions)
            {
                // The parameters start at zero. A type other than the two known strings parses
                // nothing, so it passes the ordering check below.
                double a, b, c, d;
                a = 0;b = 0;c = 0;d = 0;
                if (accf.AccessorFunctionType.Equals("треугольная"))
                {
                    // The three-parameter type ignores Param_d, which holds "-". double.TryParse
                    // uses the current culture, so the accepted decimal separator follows system
                    // settings.
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной угрозы");
                        return false;
                    }
                }
                if (accf.AccessorFunctionType.Equals("трапециевидная"))
                {
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c) || !double.TryParse(accf.Param_d, out d))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной угрозы");
                        return false;
                    }
                }
                // Parameters must be non-decreasing and none may exceed 1. Equal values pass. For
                // example, 0.2, 0.5, 0.4 fails because b > c, while 0, 0.5, 1 passes.
                if ((accf.AccessorFunctionType.Equals("треугольная") && (a > b || a > c || b > c || ((a > 1) || (b > 1) || (c > 1))))
                    || (accf.AccessorFunctionType.Equals("трапециевидная") && (a > b || a > c || a > d || b > c || b > d || c > d || ((a > 1) || (b > 1) || (c > 1) || (d > 1)))))
                {
                    MessageBox.Show("Неверно заданы параметры функций принадлежности переменной угрозы (параметры указываются по возрастанию)");
                    return false;
                }
            }

            // Same parsing and ordering checks as for threat, with a message naming the
            // vulnerability variable.
            foreach (var accf in VulnAccessorFunctions)
            {
                double a, b, c, d;
                a = 0; b = 0; c = 0; d = 0;
                if (accf.AccessorFunctionType.Equals("треугольная"))
                {
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной уязвимости");
                        return false;
                    }
                }
                if (accf.AccessorFunctionType.Equals("трапециевидная"))
                {
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c) || !double.TryParse(accf.Param_d, out d))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной уязвимости");
                        return false;
                    }
                }
                if ((accf.AccessorFunctionType.Equals("треугольная") && (a > b || a > c || b > c || ((a > 1) || (b > 1) || (c > 1))))
                   || (accf.AccessorFunctionType.Equals("трапециевидная") && (a > b || a > c || a > d || b > c || b > d || c > d || ((a > 1) || (b > 1) || (c > 1) || (d > 1)))))
                {
                    MessageBox.Show("Неверно заданы параметры функций принадлежности переменной уязвимости (параметры указываются по возрастанию)");
                    return false;
                }
            }

            // Same checks again for the asset value list, with its own message.
            foreach (var accf in ValueAccessorFunctions)
            {
                double a, b, c, d;
                a = 0; b = 0; c = 0; d = 0;
                if (accf.AccessorFunctionType.Equals("треугольная"))
                {
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной ценности актива");
                        return false;
                    }
                }
                if (accf.AccessorFunctionType.Equals("трапециевидная"))
                {
                    if (!double.TryParse(accf.Param_a, out a) || !double.TryParse(accf.Param_b, out b) || !double.TryParse(accf.Param_c, out c) || !double.TryParse(accf.Param_d, out d))
                    {
                        MessageBox.Show("Неверно заданы параметры функций принадлежности переменной ценности актива");
                        return false;
                    }
                }
                if ((accf.AccessorFunctionType.Equals("треугольная") && (a > b || a > c || b > c || ((a > 1) || (b > 1) || (c > 1))))
                  || (accf.AccessorFunctionType.Equals("трапециевидная") && (a > b || a > c || a > d || b > c || b > d || c > d || ((a > 1) || (b > 1) || (c > 1) || (d > 1)))))
                {
                    MessageBox.Show("Неверно заданы параметры функций принадлежности переменной ценности актива (параметры указываются по возрастанию)");
                    return false;
                }
            }

            // The table is cleared and then refilled, so afterwards it holds only these three
            // rows. The rows are keyed by Type, which the constructor uses to read them back.
            DBconnector.ClearTableQuery("FuzzyLogicSettings");
            DBconnector.InsertRowQuery("FuzzyLogicSettings", new string[] { "@Type", "@Variable", "@LvlNumber" }, new string[] { "Threat", ThreatVariable, ThreatLvlNumber });
            DBconnector.InsertRowQuery("FuzzyLogicSettings", new string[] { "@Type", "@Variable", "@LvlNumber" }, new string[] { "Vuln", VulnVariable, VulnLvlNumber });
            DBconnector.InsertRowQuery("FuzzyLogicSettings", new string[] { "@Type", "@Variable", "@LvlNumber" }, new string[] { "Value", ValueVariable, ValueLvlNumber });

            // Functions from all three lists go into one table. The Variable_type column tells
            // them apart when the constructor loads them.
            DBconnector.ClearTableQuery("FuzzyLogicAccessorFunctions");
            foreach (var accf in ThreatAccessorFunctions)
            {
                DBconnector.InsertRowQuery("FuzzyLogicAccessorFunctions", accf.ParamsForInsertSQL_query()[0], accf.ParamsForInsertSQL_query()[1]);
            }
            foreach (var accf in VulnAccessorFunctions)
            {
                DBconnector.InsertRowQuery("FuzzyLogicAccessorFunctions", accf.ParamsForInsertSQL_query()[0], accf.ParamsForInsertSQL_query()[1]);
            }
            foreach (var accf in ValueAccessorFunctions)
            {
                DBconnector.InsertRowQuery("FuzzyLogicAccessorFunctions", accf.ParamsForInsertSQL_query()[0], accf.ParamsForInsertSQL_query()[1]);
            }

            // The current rule table is stored the same way, replacing every earlier row.
            DBconnector.ClearTableQuery("FuzzyLogicRules");
            foreach (var rule in Rules)
            {
                DBconnector.InsertRowQuery("FuzzyLogicRules", rule.ParamsForInsertSQL_query()[0], rule.ParamsForInsertSQL_query()[1]);
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass property names explicitly. The null check skips raising the event when
        /// nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// One function of one variable. Its parameters stay strings so the UI can hold unparsed
        /// input; numeric parsing happens only in SaveSettings.
        /// </summary>
        public class AccessorFunction : INotifyPropertyChanged
        {
            /// <summary>
            /// Builds a blank triangular function with empty a to c. Param_d is set to "-", marking
            /// that the fourth parameter is unused.
            /// </summary>
            public AccessorFunction(string variable_type, string termset)
            {
                Variable_type = variable_type;
                AccessorFunctionTypes = new List<string>() { "треугольная", "трапециевидная" };
                Term_set = termset;
                AccessorFunctionType = "треугольная";
                Param_a = "";
                Param_b = "";
                Param_c = "";
                Param_d = "-";
            }
            /// <summary>
            /// Param_d is assigned after AccessorFunctionType so that the stored value overrides
            /// the reset done by the type setter.
            /// </summary>
            public AccessorFunction(string variable_type, string term_set, string accessorFunctionType, string param_a, string param_b, string param_c, string param_d)
            {
                Variable_type = variable_type;
                AccessorFunctionTypes = new List<string>() { "треугольная", "трапециевидная" };
                Term_set = term_set;
                AccessorFunctionType = accessorFunctionType;
                Param_a = param_a;
                Param_b = param_b;
                Param_c = param_c;
                Param_d = param_d;
            }
            string term_set;
            public string Term_set { get { return term_set; } set { term_set = value; OnPropertyChanged("Term_set"); } }
            
            string accessorFunctionType;
            /// <summary>
            /// Changing the type resets Param_d: "-" for triangular, "" for trapezoidal, unchanged
            /// for any other string. Switching type in the UI therefore clears a typed fourth
            /// parameter.
            /// </summary>
            public string AccessorFunctionType { get { return accessorFunctionType; } set { accessorFunctionType = value; switch (AccessorFunctionType) { case "треугольная": Param_d = "-"; break; case "трапециевидная": Param_d = ""; break; default:break; }; OnPropertyChanged("AccessorFunctionType"); } }
            
            string param_a;
            string param_b;
            string param_c;
            string param_d;

            public string Param_a { get { return param_a; } set { param_a = value; OnPropertyChanged("Param_a"); } }
            public string Param_b { get { return param_b; } set { param_b = value; OnPropertyChanged("Param_b"); } }
            public string Param_c { get { return param_c; } set { param_c = value; OnPropertyChanged("Param_c"); } }
            public string Param_d { get { return param_d; } set { param_d = value; OnPropertyChanged("Param_d"); } }

            List<string> accessorFunctionTypes = new List<string>();
            public List<string> AccessorFunctionTypes { get { return accessorFunctionTypes; } set { accessorFunctionTypes = value; OnPropertyChanged("AccessorFunctionTypes"); } }

            string variable_type;
            /// <summary>
            /// Unlike the other properties, this one raises no change notification. In this code it
            /// is set only by the constructors.
            /// </summary>
            public string Variable_type { get { return variable_type; } set { variable_type = value; } }

            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }

            /// <summary>
            /// An empty count yields an empty list. Any other value goes through int.Parse, which
            /// throws on non-numeric text. For example, ("Vuln", "3") gives three functions named
            /// Низкий, Средний, Высокий. A count outside 2 to 5 gives functions whose term set is
            /// "".
            /// </summary>
            public static ObservableCollection<AccessorFunction> GetAccessorList(string var_type, string LvlNumber)
            {
                if (LvlNumber.Equals(""))
                    return new ObservableCollection<AccessorFunction>();
                var list = new ObservableCollection<AccessorFunction>();
                for (int i = 0; i<int.Parse(LvlNumber);i++)
                {
                    list.Add(new AccessorFunction(var_type, LvlName(i,LvlNumber)));
                }
                return list;
            }

            /// <summary>
            /// Maps a level index to its term name for level counts 2 to 5, ordered from lowest to
            /// highest. An unknown count or index returns "".
            /// </summary>
            public static string LvlName(int lvl, string lvlnum)
            {
                string lvlname = "";
                switch (lvlnum)
                {
                    case "2":
                        switch (lvl)
                        {
                            case 0: lvlname = "Низкий"; break;
                            case 1: lvlname = "Высокий"; break;
                            default:
                                break;
                        }
                        break;
                    case "3":
                        switch (lvl)
                        {
                            case 0: lvlname = "Низкий"; break;
                            case 1: lvlname = "Средний"; break;
                            case 2: lvlname = "Высокий"; break;
                            default:
                                break;
                        }
                        break;
                    case "4":
                        switch (lvl)
                        {
                            case 0: lvlname = "Низкий"; break;
                            case 1: lvlname = "Умеренный"; break;
                            case 2: lvlname = "Средний"; break;
                            case 3: lvlname = "Высокий"; break;
                            default:
                                break;
                        }
                        break;
                    case "5":
                        switch (lvl)
                        {
                            case 0: lvlname = "Низкий"; break;
                            case 1: lvlname = "Ниже среднего"; break;
                            case 2: lvlname = "Средний"; break;
                            case 3: lvlname = "Выше среднего"; break;
                            case 4: lvlname = "Высокий"; break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
                return lvlname;
            }

            /// <summary>
            /// Inverse of LvlName. An unknown name or count yields 0, the same as the lowest level,
            /// so such terms score as lowest in GenerateRules.
            /// </summary>
            public static int LvlNumber(string lvlname, string lvlnum)
            {
                int Number = 0;
                switch (lvlnum)
                {
                    case "2":
                        switch (lvlname)
                        {
                            case "Низкий": Number = 0; break;
                            case "Высокий": Number = 1; break;
                            default:
                                break;
                        }
                        break;
                    case "3":
                        switch (lvlname)
                        {
                            case "Низкий": Number = 0; break;
                            case "Средний": Number = 1; break;
                            case "Высокий": Number = 2; break;
                            default:
                                break;
                        }
                        break;
                    case "4":
                        switch (lvlname)
                        {
                            case "Низкий": Number = 0; break;
                            case "Умеренный": Number = 1; break;
                            case "Средний": Number = 2; break;
                            case "Высокий": Number = 3; break;
                            default:
                                break;
                        }
                        break;
                    case "5":
                        switch (lvlname)
                        {
                            case "Низкий": Number = 0; break;
                            case "Ниже среднего": Number = 1; break;
                            case "Средний": Number = 2; break;
                            case "Выше среднего": Number = 3; break;
                            case "Высокий": Number = 4; break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
                return Number;
            }

            /// <summary>
            /// The column order must match the seven-argument constructor and
            /// ParamsForInsertSQL_query: type, term set, function type, then a to d. A DBNull value
            /// becomes "" through ToString.
            /// </summary>
            public static AccessorFunction ParseFromDataRow(DataRow row)
            {
                var parameters = row.ItemArray;
                AccessorFunction accessorFunction = new AccessorFunction(
                    parameters[0].ToString(),
                    parameters[1].ToString(),
                    parameters[2].ToString(),
                    parameters[3].ToString(),
                    parameters[4].ToString(),
                    parameters[5].ToString(),
                    parameters[6].ToString());
                return accessorFunction;
            }

            /// <summary>
            /// Converts each row in table order. An empty table gives an empty collection.
            /// </summary>
            public static ObservableCollection<AccessorFunction> ParseFromDataTable(DataTable dt)
            {
                var rows = dt.Rows;
                ObservableCollection<AccessorFunction> list = new ObservableCollection<AccessorFunction>();
                foreach (DataRow row in rows)
                {
                    list.Add(ParseFromDataRow(row));
                }
                return list;
            }

            /// <summary>
            /// Returns parameter names and values as two arrays paired by index, for InsertRowQuery
            /// to bind. Both arrays must keep the same order as the table's columns.
            /// </summary>
            public List<string[]> ParamsForInsertSQL_query()
            {
                string[] names = new string[] { "@Variable_type", "@Term_set", "@AccessorFunctionType", "@Param_a", "@Param_b", "@Param_c", "@Param_d" };
                string[] values = new string[] { Variable_type, Term_set, AccessorFunctionType, Param_a, Param_b, Param_c, Param_d };
                return new List<string[]>() { names, values };
            }
        }

        /// <summary>
        /// One combination of threat, vulnerability and value terms mapped to a risk term.
        /// VariableTermSet holds the vulnerability term.
        /// </summary>
        public class Rule : INotifyPropertyChanged
        {
            string threatTermSet;
            string variableTermSet;
            string valueTermSet;
            string riskTermSet;

            /// <summary>
            /// Builds every combination across the three lists, so 3×3×3 functions give 27 rules.
            /// Each rule's score is the sum of its three level indices, and the score is bucketed
            /// into three risk terms.
            /// </summary>
            public static ObservableCollection<Rule> GenerateRules(ObservableCollection<AccessorFunction> ThreatAccessorFunctions, ObservableCollection<AccessorFunction> VulnAccessorFunctions, ObservableCollection<AccessorFunction> ValueAccessorFunctions)
            {
                var rulelist = new ObservableCollection<Rule>();
                // n is the total number of functions, and seg2 is seg1 doubled after integer
                // division. With 3+3+3, n = 9, seg1 = 2 and seg2 = 4. Scores run from 0 to 6:
                // scores 0 to 2 give Низкий, 3 to 4 give Средний, and 5 to 6 give Высокий.
                int n = ThreatAccessorFunctions.Count + VulnAccessorFunctions.Count + ValueAccessorFunctions.Count;
                int seg1 = (n - 3) / 3;
                int seg2 = (n - 3) / 3 * 2;
                for (int i = 0; i < ThreatAccessorFunctions.Count; i++)
                {
                    var Thr = ThreatAccessorFunctions[i].Term_set;
                    for (int j = 0; j < VulnAccessorFunctions.Count; j++)
                    {
                        var Var = VulnAccessorFunctions[j].Term_set;
                        for (int k = 0; k < ValueAccessorFunctions.Count; k++)
                        {
                            var Val = ValueAccessorFunctions[k].Term_set;

                            // Each list's own size is passed as the level count, so a term is
                            // indexed against the scheme it was named with. For example, Средний,
                            // Низкий, Высокий with three levels each scores 1+0+2 = 3, which is
                            // Средний.
                            int n1 = AccessorFunction.LvlNumber(Thr, ThreatAccessorFunctions.Count.ToString()) + AccessorFunction.LvlNumber(Var, VulnAccessorFunctions.Count.ToString()) + AccessorFunction.LvlNumber(Val, ValueAccessorFunctions.Count.ToString());
                            // Starts at the highest term. The two checks below override it for
                            // scores at or under the thresholds.
                            string Risk = "Высокий";
                            if (n1 <= seg1) Risk = "Низкий";
                            if (seg1 < n1 && n1 <= seg2) Risk = "Средний";

                            rulelist.Add(new Rule(Thr, Var, Val, Risk));
                        }
                    }
                }
                return rulelist;
            }
            public Rule(string threatTermSet, string variableTermSet, string valueTermSet, string riskTermSet)
            {
                ThreatTermSet = threatTermSet;
                VariableTermSet = variableTermSet;
                ValueTermSet = valueTermSet;
                RiskTermSet = riskTermSet;
            }
            public string ThreatTermSet { get { return threatTermSet; } set { threatTermSet = value; OnPropertyChanged("ThreatTermSet"); } }
            public string VariableTermSet { get { return variableTermSet; } set { variableTermSet = value; OnPropertyChanged("VariableTermSet"); } }
            public string ValueTermSet { get { return valueTermSet; } set { valueTermSet = value; OnPropertyChanged("ValueTermSet"); } }
            public string RiskTermSet { get { return riskTermSet; } set { riskTermSet = value; OnPropertyChanged("RiskTermSet"); } }

            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }
            /// <summary>
            /// Columns 0 to 3 must be, in order, the threat, vulnerability, value and risk terms,
            /// matching ParamsForInsertSQL_query.
            /// </summary>
            public static Rule ParseFromDataRow(DataRow row)
            {
                var parameters = row.ItemArray;
                Rule rule = new Rule(
                    parameters[0].ToString(),
                    parameters[1].ToString(),
                    parameters[2].ToString(),
                    parameters[3].ToString());
                return rule;
            }

            /// <summary>
            /// Converts each row in table order. An empty table gives an empty collection.
            /// </summary>
            public static ObservableCollection<Rule> ParseFromDataTable(DataTable dt)
            {
                var rows = dt.Rows;
                ObservableCollection<Rule> list = new ObservableCollection<Rule>();
                foreach (DataRow row in rows)
                {
                    list.Add(ParseFromDataRow(row));
                }
                return list;
            }

            /// <summary>
            /// Returns names and values as two arrays paired by index, in the same column order
            /// that ParseFromDataRow reads.
            /// </summary>
            public List<string[]> ParamsForInsertSQL_query()
            {
                string[] names = new string[] { "@ThreatTermSet", "@VariableTermSet", "@ValueTermSet", "@RiskTermSet" };
                string[] values = new string[] { ThreatTermSet, VariableTermSet, ValueTermSet, RiskTermSet };
                return new List<string[]>() { names, values };
            }
        }
    }
}
