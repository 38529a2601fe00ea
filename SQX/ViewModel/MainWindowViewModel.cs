/*
 * Holds the main window's shared state: the open query models, the editor font and size, the
 * accent theme and the status of the running query. The constructor restores the theme index, font
 * and font size from application settings, and each setter writes its choice back and saves at
 * once. A thread-pool timer started by RunQueryTimer raises TimePassed every 100 ms, so a bound
 * elapsed-time label keeps refreshing while ThreadStatus is Running or Parsing. StopQueryTimer
 * disposes that timer. SaveActiveQuery writes the active query's text either to the path in its
 * header or to a file chosen in a save dialog.
 */
using System;
using System.Collections.ObjectModel;
using SQX.DataModel;
using System.Collections.Generic;
using SQX.ViewModel;
using MahApps.Metro;
using System.Windows.Media;
using System.Linq;
using System.Threading;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows;

namespace SQX.ViewModel
{
    public class MainWindowViewModel : ViewModelBasic
    {
        /// <summary>
        /// The Description attributes supply the text that ThreadStatusText shows through
        /// Service.GetDescription.
        /// </summary>
        public enum ActiveThreadStatus
        {
            [Description("Idle")]
            Idle,
            [Description("Running query")]
            Running,
            [Description("Parsing dataset")]
            Parsing,
            [Description("Cancelling query")]
            Cancelling
        }

        private string activeThemeName;
        public MainWindowViewModel()
        {
            ModelCollection = new ObservableCollection<QueryViewModelBasic>();
            UIFonts = new ObservableCollection<FontFamily>();
            ThemeNames = new ObservableCollection<string>();
            // The stored index selects an accent from ThemeNames, so it must be below the number
            // of accents that ThemeManager lists.
            themeIndex = Properties.Settings.Default.UserThemeIndex;
            string font = Properties.Settings.Default.UserFont;
            short fontsize = Properties.Settings.Default.UserFontSize;
            foreach (Accent a in ThemeManager.Accents)
            {
                ThemeNames.Add(a.Name);
            }
            // Assigning through the setter applies the accent to the application at start-up.
            ActiveThemeName = ThemeNames[themeIndex];
            foreach (FontFamily ff in Fonts.SystemFontFamilies)
            {
                // Fonts are matched by their source name. If no installed font matches,
                // EditorFontFamily stays null. A match also writes the setting back and saves it,
                // through the setter.
                if (ff.Source == font)
                {
                    EditorFontFamily = ff;
                }
                UIFonts.Add(ff);
            }

            FontSizes = new ObservableCollection<KeyValuePair<string, int>>();
            // Offers sizes 8 to 23 pt; a stored 12, for example, selects the pair ("12 pt", 12). A
            // stored size outside that range leaves EditorFontSize at its ("", 0) default.
            for (int si = 8; si < 24; si++)
            {
                KeyValuePair<string, int> pair = new KeyValuePair<string, int>(si.ToString() + " pt", si);
                FontSizes.Add(pair);
                if (si == fontsize) EditorFontSize = pair;
            }
        }

        private ActiveThreadStatus threadStatus;
        private DateTime operationStart;
        private Timer queryTimer;

        /// <summary>
        /// Runs on a thread-pool thread at each tick of the timer.
        /// </summary>
        private void InvokeTimePassed(Object stateInfo)
        {
            OnPropertyChanged("TimePassed");
        }

        public void RunQueryTimer()
        {
            operationStart = DateTime.Now;
            // A due time of 0 and a period of 100 ms make the first tick fire at once, then every
            // tenth of a second until StopQueryTimer is called.
            queryTimer = new Timer(InvokeTimePassed, null, 0, 100);
        }

        /// <summary>
        /// RunQueryTimer must have been called first, since queryTimer is set only there.
        /// </summary>
        public void StopQueryTimer()
        {
            queryTimer.Dispose();
        }
     
        public string TimePassed
        {
            get
            {
                if (IsThreadActive)
                {
                    // Shows the time elapsed since RunQueryTimer; 1 h 2 min 3.4 s, for example,
                    // shows as "01:02:03". Idle and Cancelling show zeros.
                    return DateTime.Now.Subtract(operationStart).ToString(@"hh\:mm\:ss");
                }
                else return "00:00:00";
            }
        }

        public ActiveThreadStatus ThreadStatus
        {
            get
            {
                return threadStatus;
            }
            set
            {
                // Only the derived IsThreadActive and ThreadStatusText are announced; no change is
                // raised for ThreadStatus itself.
                threadStatus = value;
                this.OnPropertyChanged("IsThreadActive");
                this.OnPropertyChanged("ThreadStatusText");
            }
        }
        public bool IsThreadActive
        {
            get
            {
                return (ThreadStatus == ActiveThreadStatus.Running | ThreadStatus == ActiveThreadStatus.Parsing);
            }
        }
        public string ThreadStatusText
        {
            get
            {
                return Service.GetDescription(ThreadStatus);
            }
        }


        private QueryViewModelBasic activeModel;
        public QueryViewModelBasic ActiveModel
        {
            get
            {
                return activeModel;
            }
            set
            {
                activeModel = value;
                this.OnPropertyChanged("ActiveModel");
            }
        }

        public ObservableCollection<QueryViewModelBasic> ModelCollection { get; set; }
        public ObservableCollection<FontFamily> UIFonts { get; set; }

         KeyValuePair<string, int> editorFontSize = new KeyValuePair<string, int>("", 0);
        public KeyValuePair<string, int> EditorFontSize
        {
            get
            {
                return editorFontSize;
            }
            set
            {
                editorFontSize = value;
                this.OnPropertyChanged("EditorFontSize");
                // Stored as a short; values chosen from FontSizes lie between 8 and 23.
                Properties.Settings.Default.UserFontSize = (short)editorFontSize.Value;
                Properties.Settings.Default.Save();
            }
        }

        public ObservableCollection<KeyValuePair<string, int>> FontSizes { get; set; }

        private FontFamily editorFontFamily;
        public FontFamily EditorFontFamily
        {
            get
            {
                return editorFontFamily;
            }
            set
            {
                editorFontFamily = value;
                this.OnPropertyChanged("EditorFontFamily");
                // Source is the family name that the constructor matches against on the next
                // start.
                Properties.Settings.Default.UserFont = editorFontFamily.Source;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// ActiveModel and its ActiveQuery must be set. A header that names an existing file is
        /// overwritten in place. Otherwise a dialog asks for a path, which is what happens for a
        /// new query's "Query &lt;guid&gt;" header.
        /// </summary>
        public void SaveActiveQuery()
        {
            string filename = ActiveModel.ActiveQuery.Header;
            if (System.IO.File.Exists(filename))
            {
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(filename))
                {
                    sw.Write(ActiveModel.ActiveQuery.Text);
                }
            }
            else //новый файл
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                // The filter pattern is the query type's own SaveFileExtension.
                sfd.Filter = "SQX Query File|" + ActiveModel.ActiveQuery.SaveFileExtension;
                sfd.Title = "Save query...";
                sfd.ShowDialog();
                string fname = sfd.FileName;
                // An empty file name means the dialog was cancelled, so nothing is written and the
                // query stays unsaved.
                if (sfd.CheckPathExists && fname != "")
                {
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(fname))
                    {
                        sw.Write(ActiveModel.ActiveQuery.Text);
                    }
                    // The header becomes the chosen path, so the next save overwrites that file
                    // without a dialog.
                    ActiveModel.ActiveQuery.Header = sfd.FileName;
                }
                else return;
            }
            // Reached only after a write, because the cancelled-dialog branch returns before this
            // line.
            ActiveModel.ActiveQuery.IsSaved = true;
        }
        public TextPointer CurrentPosition { get; set; }

        /// <summary>
        /// Compares the short name of each model's runtime type, e.g. "CubeViewModel", and returns
        /// the first match or null.
        /// </summary>
        public QueryViewModelBasic FindModel (string ModelTypeName)
        {
            return ModelCollection.ToList().Find(
                delegate (QueryViewModelBasic model)
                {
                    return model.GetType().Name == ModelTypeName;
                }
            );
        }

        public TextRange CurrentRange { get; set; }
        public string InputSymbol { get; set; }

        public string ActiveThemeName
        {
            get
            {
                return this.activeThemeName;
            }
            set
            {
                this.activeThemeName = value;
                this.OnPropertyChanged("ActiveThemeName");
                // The chosen accent is always paired with the BaseLight app theme and applied to
                // the whole application.
                ThemeManager.ChangeAppStyle(Application.Current, ThemeManager.GetAccent(activeThemeName), ThemeManager.GetAppTheme("BaseLight"));
            }
        }

        public ObservableCollection<string> ThemeNames { get; set; }
        int themeIndex = 0;
        /// <summary>
        /// Cycles forward and wraps around; with 3 accents, index 2 goes back to 0. The new index
        /// is saved before the theme is applied.
        /// </summary>
        public void NextAccent()
        {
            if (themeIndex < ThemeNames.Count -1)
                themeIndex++;
            else themeIndex = 0;
            Properties.Settings.Default.UserThemeIndex = (short)themeIndex;
            Properties.Settings.Default.Save();
            ActiveThemeName = ThemeNames[themeIndex];
        }
    }
}
