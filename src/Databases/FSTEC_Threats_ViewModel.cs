/*
 * Backs the threats window: it loads the ThreatsList table into Threats, copies the selected
 * threat into bindable form fields, and turns those fields back into an IS_Threat for add and
 * change queries. All queries go through one SQLite connector. Selecting a row fills Id, Name,
 * Description, Source and the three flags, and the SQL methods then read those fields through
 * ParseThreatFromField or pass them to the connector directly. Sources are a list in the form but
 * a single "; "-joined string in the database, so GetSplitSources and ParseThreatFromField convert
 * between the two. Several methods point the parent window's ThreatsTable at Threats after
 * replacing it, so the view model needs its window from construction on.
 */
namespace IS_TMaRAS.Databases
{
    using IS_TMaRAS.ObjectClasses;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Модель представления для окна угроз
    /// </summary>
    internal class FSTEC_Threats_ViewModel : INotifyPropertyChanged
    {
        #region Другое

        /// <summary>
        /// Получить список источников
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<string> GetSplitSources()
        {
            // Sources are stored as one string joined with "; ", so it is split on the whole
            // separator and no item keeps a leading space.
            string[] splitted = SelectedThreat.Source.Split("; ");
            // The list starts as a copy of every piece, and short pieces are then removed from it
            // while the loop walks the array, so the collection being changed is never the one
            // being enumerated.
            ObservableCollection<string> list = new ObservableCollection<string>(splitted);
            for (int i = 0; i < splitted.Length; i++)
            {
                // Drops empty pieces and single characters, such as the empty piece that the "; "
                // separator leaves after the last source.
                if (splitted[i].Length < 2)
                {
                    // Remove drops the first equal item; for "A; B; " the pieces are "A", "B" and
                    // "", and only "" goes.
                    list.Remove(splitted[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Получить объект угрозы из полей на форме
        /// </summary>
        /// <returns></returns>
        public IS_Threat ParseThreatFromField(bool ChangeMode = false)
        {
            int id;
            // Id is typed as text; anything int.TryParse rejects, including an empty field, stops
            // here with a message and a null result that callers must check.
            if (!int.TryParse(this.Id, out id))
            {
                MessageBox.Show("Некорректный идентификатор");
                return null;
            }
            else
            {
                // Uniqueness is checked only against the threats held in Threats at the moment,
                // which after FindThreat are the found rows.
                foreach (var threat in Threats)
                {
                    // In change mode only the selected threat itself may keep the id.
                    if (id == threat.Id && (ChangeMode == false || threat != SelectedThreat))
                    {
                        MessageBox.Show("Идентификатор занят");
                        return null;
                    }
                }

                string name = Name;
                string description = Description;
                // Each source is followed by "; ", so "A" and "B" give "A; B; ", and
                // GetSplitSources later drops the empty piece after the last separator. An empty
                // Source list gives "", which the check below rejects.
                StringBuilder builder = new StringBuilder();
                foreach (string source in Source)
                {
                    builder.Append(source + "; ");
                }
                string source_str = builder.ToString();
                string object_of_influence = Object_of_influence;

                // Every text field is required, and so is at least one source, because an empty
                // list leaves source_str empty.
                if (name.Equals("") || description.Equals("") || source_str.Equals("") || object_of_influence.Equals(""))
                {
                    MessageBox.Show("Заполните все поля");
                    return null;
                }

                else
                {
                    // IS_Threat keeps the three flags as 1 or 0, the same values the
                    // SelectedThreat setter turns back into check states.
                    int confid = Confidentiality ? 1 : 0;
                    int integry = Integrity ? 1 : 0;
                    int avail = Availability ? 1 : 0;

                    var threat = new IS_Threat(id, name, description, source_str, object_of_influence, confid, integry, avail);
                    return threat;
                }
            }
        }

        /// <summary>
        /// Перезагрузить таблицу объектов
        /// </summary>
        public void ReloadThreats()
        {
            // Reads the whole table again, which also replaces a filtered search result with all
            // rows.
            System.Data.DataTable dt = DBconnector.GetTable("ThreatsList");
            this.Threats = IS_Threat.ParseFromDataTable(dt);
            // Threats raises no change notification, so the grid is pointed at the new collection
            // here.
            Parent_window.ThreatsTable.ItemsSource = Threats;
        }
        #endregion

        #region SQL методы
        /// <summary>
        /// Добавить объект получив данные из полей
        /// </summary>
        /// <returns></returns>
        public bool AddThreat()
        {
            // Validation and its messages happen in ParseThreatFromField, so a null here means the
            // user has already been told why.
            var threat = ParseThreatFromField();
            if (threat == null)
            {
                return false;
            }

            // Items 0 and 1 of ParamsForInsertSQL_query are passed as InsertRowQuery's two arrays,
            // and the list is built once for each item.
            if (DBconnector.InsertRowQuery("ThreatsList", threat.ParamsForInsertSQL_query()[0], threat.ParamsForInsertSQL_query()[1]))
            {
                // On success the threat is appended to the bound collection instead of the table
                // being reread, so the grid shows it without another query.
                this.Threats.Add(threat);
                MessageBox.Show("Добавлено");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Удалить объект из таблицы
        /// </summary>
        /// <returns></returns>
        public bool DeleteThreat()
        {
            try
            {
                // The row to delete is identified by the selected threat's own insert parameters.
                // With no selection, the null dereference lands in the catch and the method
                // returns false.
                if (DBconnector.DeleteQuery("ThreatsList", SelectedThreat.ParamsForInsertSQL_query()[0], SelectedThreat.ParamsForInsertSQL_query()[1]))
                {
                    // Removing the threat from the ObservableCollection updates the bound grid.
                    Threats.Remove(SelectedThreat);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Поиск
        /// </summary>
        /// <returns></returns>
        public bool FindThreat()
        {
            try
            {
                // The eight values follow the form order: id, name, description, sources, object
                // of influence, and the three flags. Sources are joined with "; " and no trailing
                // separator, so "A" and "B" give "A; B". An unchecked flag sends "" rather than
                // "0".
                List<string[]> vals = IS_Threat.ParamsForFindSQL_query(new string[] { Id, Name, Description, string.Join("; ", Source.ToArray()), Object_of_influence, (Confidentiality ? "1" : ""), (Integrity ? "1" : ""), (Availability ? "1" : "") });
                // Threats becomes the search result, and ReloadThreats brings back the full table.
                Threats = IS_Threat.ParseFromDataTable(DBconnector.FindRowQuery("ThreatsList", vals[0], vals[1]));
                Parent_window.ThreatsTable.ItemsSource = Threats;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the selected threat's row with the form's values. The old row is matched by the
        /// selected threat's insert parameters, and the new values come from ParseThreatFromField
        /// in change mode, so the threat may keep its own id.
        /// </summary>
        public bool ChangeThreat()
        {
            try
            {
                // If the form fails validation, ParseThreatFromField shows its message and returns
                // null; the member call on that null then throws, and the catch returns false.
                if (DBconnector.UpdateQuery("ThreatsList", SelectedThreat.ParamsForInsertSQL_query()[0], SelectedThreat.ParamsForInsertSQL_query()[1], this.ParseThreatFromField(true).ParamsForUpdateSQL_query()[0], this.ParseThreatFromField(true).ParamsForUpdateSQL_query()[1]))
                {
                    // The edited threat is removed and a freshly parsed copy is appended, so it
                    // moves to the end of the list.
                    Threats.Remove(SelectedThreat);
                    Threats.Add(ParseThreatFromField(true));
                    Parent_window.ThreatsTable.ItemsSource = Threats;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region CallBack

        /// <summary>
        /// Очистить поля формы
        /// </summary>
        public void ClearFields()
        {
            // Fields are reset to the same empty values the constructor sets, and SelectedThreat
            // is left as it is.
            Id = "";
            Name = "";
            Description = "";
            Source = new ObservableCollection<string>();
            Object_of_influence = "";
            Confidentiality = false;
            Integrity = false;
            Availability = false;
        }

        /// <summary>
        /// Добавление источника
        /// </summary>
        public void AddSource()
        {
            // Duplicate sources are ignored; the text comes from the combo box's selected
            // TextBlock, and with nothing chosen nothing is added.
            if (SelectedSourceComboBox != null && !Source.Contains(SelectedSourceComboBox.Text))
            {
                // The displayed text of the selected TextBlock is what gets stored.
                Source.Add(SelectedSourceComboBox.Text);
            }

        }

        /// <summary>
        /// Удаление источника
        /// </summary>
        public void DeleteSource()
        {
            // Removes the first entry equal to the list box selection; with nothing selected or no
            // match, the list stays unchanged.
            Source.Remove(SelectedSourceListBox);
        }
        #endregion

        #region Модель представления

        /// <summary>
        /// Подключение к БД
        /// </summary>
        private SQLLiteDB_Connector DBconnector;

        /// <summary>
        /// Plain auto-property without PropertyChanged, so code that replaces it also sets
        /// ThreatsTable.ItemsSource itself.
        /// </summary>
        public ObservableCollection<IS_Threat> Threats { get; set; }

        private FSTEC_Threats_Window Parent_window { get; set; }

        /// <summary>
        /// Модель представления
        /// </summary>
        public FSTEC_Threats_ViewModel(FSTEC_Threats_Window parent_window)
        {
            // Every query in this class goes through this one connector.
            DBconnector = new SQLLiteDB_Connector(@"FSTEC_Database.db");
            var dt = DBconnector.GetTable("ThreatsList");
            Threats = IS_Threat.ParseFromDataTable(dt);

            // Fields start as empty values rather than null, because ParseThreatFromField calls
            // Equals on the strings and enumerates Source.
            Id = "";
            Name = "";
            Description = "";
            Source = new ObservableCollection<string>();
            Object_of_influence = "";
            Confidentiality = false;
            Integrity = false;
            Availability = false;

            // ReloadThreats, FindThreat and ChangeThreat use this window to repoint its
            // ThreatsTable.
            Parent_window = parent_window;
        }


        // Поля формы

        private string id;
        /// <summary>
        /// Each form property raises PropertyChanged under its own name, which CallerMemberName
        /// supplies to OnPropertyChanged.
        /// </summary>
        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged();
            }
        }

        private string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged();
            }
        }

        private string description;
        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<string> source;
        public ObservableCollection<string> Source
        {
            get => source;
            set
            {
                source = value;
                OnPropertyChanged();
            }
        }

        private string object_of_influence;
        public string Object_of_influence
        {
            get => object_of_influence;
            set
            {
                object_of_influence = value;
                OnPropertyChanged();
            }
        }

        private bool confidentiality;
        public bool Confidentiality
        {
            get => confidentiality;
            set
            {
                confidentiality = value;
                OnPropertyChanged();
            }
        }

        private bool integrity;
        public bool Integrity
        {
            get => integrity;
            set
            {
                integrity = value;
                OnPropertyChanged();
            }
        }

        private bool availability;
        public bool Availability
        {
            get => availability;
            set
            {
                availability = value;
                OnPropertyChanged();
            }
        }

        // Поля компанентов

        private IS_Threat selectedThreat;
        public IS_Threat SelectedThreat
        {
            get => selectedThreat;
            set
            {
                // The field is assigned before the copying below, because GetSplitSources reads
                // SelectedThreat.
                selectedThreat = value;
                // A null selection leaves the form fields as they were.
                if (selectedThreat != null)
                {
                    this.Id = this.SelectedThreat.Id.ToString();
                    this.Name = this.SelectedThreat.Name;
                    this.Description = this.SelectedThreat.Description;
                    this.Source = this.GetSplitSources();
                    this.Object_of_influence = this.SelectedThreat.Object_of_influence;
                    // Only a stored 1 checks the box; any other value leaves it unchecked.
                    this.Integrity = SelectedThreat.Integrity == 1 ? true : false;
                    this.Confidentiality = SelectedThreat.Confidentiality == 1 ? true : false;
                    this.Availability = SelectedThreat.Availability == 1 ? true : false;
                }
                OnPropertyChanged();
            }
        }

        private TextBlock selectedSourceComboBox;
        public TextBlock SelectedSourceComboBox
        {
            get => selectedSourceComboBox;
            set
            {
                selectedSourceComboBox = value;
                OnPropertyChanged();
            }
        }

        private string selectedSourceListBox;
        /// <summary>
        /// DeleteSource removes the Source entry equal to this value.
        /// </summary>
        public string SelectedSourceListBox
        {
            get => selectedSourceListBox;
            set
            {
                selectedSourceListBox = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Событие по связыванию данных из представления со свойствами модели
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Действие по уведомлению об изменении
        /// </summary>
        /// <param name="prop"></param>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // Nothing is raised while no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion
    }
}
