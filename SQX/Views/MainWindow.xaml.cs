/*
 * Code-behind for a WPF window that edits and runs MDX and SQL queries against connections picked
 * in a Connection dialog. Nearly every handler reads the RichTextBox "queryEditor" from the
 * selected tab. Before a run, save, tab switch or model switch, it copies the editor text into
 * ActiveModel.ActiveQuery.Text, and after a switch it loads the text back from the model. State
 * shared between handlers lives on the MainWindowViewModel set as DataContext: ActiveModel,
 * ModelCollection, ThreadStatus, CurrentRange, CurrentPosition, InputSymbol and DeferredAct. The
 * key handlers drive a completion popup from the "QueryHelp" resource: key-up opens and filters
 * it, and the list's key and double-click handlers insert the chosen word.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using MahApps.Metro.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using SQX.DataModel;
using SQX.ViewModel;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace SQX.Views
{
   public partial class MainWindow : MetroWindow
    {
        #region Constructors
        /// <summary>
        /// Builds the window and gives it a MainWindowViewModel as DataContext; each handler below
        /// casts DataContext to that type.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The view model must be assigned before ThreadStatus is set on the next line, because
            // that line reads it back through DataContext.
            this.DataContext = new MainWindowViewModel();
            (this.DataContext as MainWindowViewModel).ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle;
        }
        #endregion
        #region Buttons Events
        /// <summary>
        /// Opens an OLAP connection dialog, then either builds and loads a new cube model or adds
        /// an empty OLAP query to the cube model that is already loaded.
        /// </summary>
        async private void newMDXQuery_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = DataContext as MainWindowViewModel;
            var cb = new Connection(Service.SourceType.SourceOLAP);
            // ShowDialog is modal, so the ConnectionViewModel fields read below already hold the
            // user's final choice.
            cb.ShowDialog();
            // Goes on only when the dialog reports success and both server and database names are
            // non-empty; the non-short-circuit & reads all three values every time.
            if ((cb.DataContext as ConnectionViewModel).ActionResult & ((cb.DataContext as ConnectionViewModel).ServerName != "") & ((cb.DataContext as ConnectionViewModel).DatabaseName != ""))
            {
                // A new model is built when nothing is active or no model answers to
                // "CubeViewModel"; | evaluates FindModel even when ActiveModel is null.
                if ((mainWindow.ActiveModel == null) | (mainWindow.FindModel("CubeViewModel") == null))
                {
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running;
                    CubeViewModel cubeModel = new CubeViewModel((cb.DataContext as ConnectionViewModel).ServerName, (cb.DataContext as ConnectionViewModel).DatabaseName, (cb.DataContext as ConnectionViewModel).CatalogName);
                    // The handler yields here while the model loads, so the UI stays responsive
                    // and ThreadStatus shows Running meanwhile.
                    await cubeModel.InitializeModelAsync();
                    // An empty ExceptionMessage means loading worked; otherwise the model is
                    // dropped and is never added to ModelCollection.
                    if (cubeModel.ExceptionMessage == "")
                    {
                        mainWindow.ActiveModel = cubeModel;
                        mainWindow.ModelCollection.Add(cubeModel);
                    }
                    // Idle is restored only if the status is still Running, so a status changed
                    // elsewhere during the await is left alone.
                    if (mainWindow.ThreadStatus == MainWindowViewModel.ActiveThreadStatus.Running)
                        mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle;
                }
                else
                {    // Change query type without new connection
                    // Reaching this branch means ActiveModel and a cube model both exist. If the
                    // active query is already OLAP, a new tab is added to the same model.
                    if (mainWindow.ActiveModel.ActiveQuery.QueryType == Service.SourceType.SourceOLAP)
                    {
                        // Finds the "queryEditor" RichTextBox inside the template of the selected
                        // tab's content.
                        var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                        // SelectAll followed by Selection.Text reads the whole document as plain
                        // text.
                        box.SelectAll();
                        mainWindow.ActiveModel.ActiveQuery.Text = box.Selection.Text;
                        // The new query starts empty and gets the connection object just chosen in
                        // the dialog.
                        mainWindow.ActiveModel.AddQuery("", Service.SourceType.SourceOLAP, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        // Writing "" over the full selection empties the editor for the new query.
                        box.Selection.Text = "";
                    }
                    else
                    {
                        // The active query belongs to another model kind, so its text is saved and
                        // ActiveModel switches to the existing cube model.
                        var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                        box.SelectAll();
                        // Non-null here, because the outer test only fails when
                        // FindModel("CubeViewModel") returned a model.
                        QueryViewModelBasic cubeModel = mainWindow.FindModel("CubeViewModel");
                        // The text is stored on the old model's query before ActiveModel is
                        // reassigned on the next line.
                        mainWindow.ActiveModel.ActiveQuery.Text = box.Selection.Text;
                        mainWindow.ActiveModel = cubeModel;
                        mainWindow.ActiveModel.AddQuery("", Service.SourceType.SourceOLAP, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        box.Selection.Text = "";
                    }
                }
            }
        }
        /// <summary>
        /// On a tab switch with more than one tab, the editor text is written back to the query
        /// being left, if any, and replaced with the new active query's text.
        /// </summary>
        private void queries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // With a single tab there is no other query to swap with, so nothing is done.
            if (this.queries.Items.Count > 1)
            {
                // The editor text is read in full here so it can be written to the query being
                // left.
                var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                box.SelectAll();
                if (e.AddedItems.Count > 0)
                {
                    if (e.RemovedItems.Count > 0)
                        ((e.RemovedItems[0] as Query).Text) = box.Selection.Text;
                    // The editor then shows the text of the query that queries.DataContext now
                    // reports as active.
                    box.Selection.Text = (this.queries.DataContext as QueryViewModelBasic).ActiveQuery.Text;
                }
            }
        }
        /// <summary>
        /// Runs the active query asynchronously, keeping the status ring and query timer in step
        /// with the run.
        /// </summary>
        async private void runQuery_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = DataContext as MainWindowViewModel;
            var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
            // Both guards must pass; with no query view model or no active query the click does
            // nothing.
            if (this.queries.DataContext != null)
                if((this.queries.DataContext as QueryViewModelBasic).ActiveQuery != null)
                {
                    // GetQueryText takes the editor's content, so the run uses what is on screen
                    // and not the last stored text.
                    mainWindow.ActiveModel.ActiveQuery.Text = Service.GetQueryText(box); // Save query into model
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running; // StatusRing runs
                    mainWindow.RunQueryTimer(); // Start timer
                    try
                    {
                        (this.queries.DataContext as QueryViewModelBasic).ActiveQuery.QueryResult = await (this.queries.DataContext as QueryViewModelBasic).ActiveQuery.RunQueryAsync(); // Break UI thread
                    }
                    catch (Exception ex)
                    {
                        // A failed or stopped query faults its task; its message is shown.
                        MessageBox.Show(ex.Message);
                    }
                    // Timer stop and Idle come after the try/catch, so they take effect whether
                    // the query finished or threw.
                    mainWindow.StopQueryTimer(); // Stop timer
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle; // StatusRing stops
                }
        }
        /// <summary>
        /// Handles key releases in the editor. F5 runs the query; other keys open, navigate, filter
        /// or close the completion popup.
        /// </summary>
        async private void queryEditor_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var mainWindow = DataContext as MainWindowViewModel;
            // Select queryEditor TextBox
            var box = sender as RichTextBox;
            // Choose popup
            var popup = (this.Resources["QueryHelp"] as Popup);
            // Call query
            if (e.Key == Key.F5)
            {
                // Same run sequence as runQuery_Click, with a single guard on queries.DataContext.
                if (this.queries.DataContext != null)
                {
                    // Saves the editor text into the model before running, as the button path
                    // does.
                    mainWindow.ActiveModel.ActiveQuery.Text = Service.GetQueryText(box); // Save query into model                   
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running; // StatusRing runs
                    mainWindow.RunQueryTimer(); // Start timer
                    try
                    {
                        (this.queries.DataContext as QueryViewModelBasic).ActiveQuery.QueryResult = await (this.queries.DataContext as QueryViewModelBasic).ActiveQuery.RunQueryAsync(); // Break UI thread
                    }
                    catch (Exception ex)
                    {
                        // A failed or stopped run shows its message, and the status reset below
                        // still runs.
                        MessageBox.Show(ex.Message);
                    }
                    mainWindow.StopQueryTimer(); // Stop timer
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle; // StatusRing stops
                }
            }
            else
            {
                // | binds tighter than &&, so this reads IsOpen && (Up or Down). Arrow keys then
                // move focus into the list to pick a hint.
                if (popup.IsOpen && e.Key == Key.Up | e.Key == Key.Down)
                    (popup.Child as ListBox).Focus();
                else if (popup.IsOpen && e.Key == Key.Escape | e.Key == Key.Return)
                    popup.IsOpen = false;
                else if (!popup.IsOpen && !(e.Key == Key.F5 | e.Key == Key.Up | e.Key == Key.Down | e.Key == Key.Return | e.Key == Key.Tab
                    | e.Key == Key.Space | e.Key == Key.Back | e.Key == Key.Capital | e.Key == Key.LeftShift | e.Key == Key.RightShift
                    | e.Key == Key.Right | e.Key == Key.Left | Service.IgnoredSymbols.Contains(mainWindow.InputSymbol)))
                {
                    // The popup is placed at the caret's character rectangle, measured when the
                    // action runs.
                    Action showpopup = () => ShowHelpPopup(box.CaretPosition.GetCharacterRect(LogicalDirection.Forward), box);
                    var current = box.CaretPosition;
                    // Picks the block that strictly contains the caret. A caret exactly on a
                    // block's start or end matches none, and then no popup opens.
                    var blocks = from x in box.Document.Blocks
                                 where (x.ContentStart.CompareTo(current) == -1 && x.ContentEnd.CompareTo(current) == 1)
                                 select x;
                    var block = blocks.FirstOrDefault();

                    if (block != null)
                    {
                        TextRange currentTextRange = new TextRange(block.ContentStart, block.ContentEnd);
                        // CurrentRange holds the whole block around the caret;
                        // CollectionViewSource_Filter reads it to pick the hints.
                        mainWindow.CurrentRange = currentTextRange;

                        if (!popup.IsOpen)
                            await box.Dispatcher.BeginInvoke(DispatcherPriority.Send, showpopup);
                    }
                }
                else if (popup.IsOpen && !(e.Key == Key.F5 | e.Key == Key.Up | e.Key == Key.Down | e.Key == Key.Return | e.Key == Key.Tab
                    | e.Key == Key.Space | e.Key == Key.Back | e.Key == Key.Capital | e.Key == Key.LeftShift | e.Key == Key.RightShift
                    | e.Key == Key.Right | e.Key == Key.Left | Service.IgnoredSymbols.Contains(mainWindow.InputSymbol)))
                {
                    Action act;

                    // Refresh on the CollectionView re-evaluates its filter, which takes the text
                    // again from CurrentRange.
                    act = async () => await popup.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    ((popup.Child as ListBox).ItemsSource as CollectionView).Refresh()));

                    // On the first key the deferred action is created from act. Later keys call
                    // Defer with 250 ms and check whether the view has run empty.
                    if ((this.DataContext as ViewModelBasic).DeferredAct == null)
                        (this.DataContext as ViewModelBasic).DeferredAct = DeferredAction.Create(act);
                    else
                    {
                        (this.DataContext as ViewModelBasic).DeferredAct.Defer(TimeSpan.FromMilliseconds(250));

                        // When no hint passes the filter, the popup closes; this check is only
                        // reached once DeferredAct exists.
                        if (((popup.Child as ListBox).ItemsSource as CollectionView).IsEmpty)
                            popup.IsOpen = false;
                    }
                }
            }
        }
        /// <summary>
        /// Asks the active query to stop; the awaiting run handler then does the status and timer
        /// reset.
        /// </summary>
        private void stopQuery_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.StopQuery();
        }
        /// <summary>
        /// Copies the editor text into the active query first, so SaveActiveQuery works on what is
        /// on screen.
        /// </summary>
        private void querySaver_Click(object sender, RoutedEventArgs e)
        {
            var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
            (DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text = Service.GetQueryText(box);
            (DataContext as MainWindowViewModel).SaveActiveQuery();
        }
        /// <summary>
        /// SQL counterpart of newMDXQuery_Click. The flow is the same, with SQLViewModel looked up
        /// as "SQLViewModel" and built without a catalog name.
        /// </summary>
        async private void newSQLQuery_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = DataContext as MainWindowViewModel;
            var cb = new Connection(Service.SourceType.SourceSQL);
            cb.ShowDialog();
            // Same gate as the MDX path: dialog success plus non-empty server and database names.
            if ((cb.DataContext as ConnectionViewModel).ActionResult & ((cb.DataContext as ConnectionViewModel).ServerName != "") & ((cb.DataContext as ConnectionViewModel).DatabaseName != ""))
            {
                // A new SQL model is built only when nothing is active or no SQL model exists yet.
                if ((mainWindow.ActiveModel == null) | (mainWindow.FindModel("SQLViewModel") == null))
                {
                    mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running;
                    SQLViewModel sqlModel = new SQLViewModel((cb.DataContext as ConnectionViewModel).ServerName, (cb.DataContext as ConnectionViewModel).DatabaseName);
                    // Awaited load; a non-empty ExceptionMessage afterwards means the model is
                    // discarded.
                    await sqlModel.InitializeModelAsync();
                    if (sqlModel.ExceptionMessage == "")
                    {
                        mainWindow.ActiveModel = sqlModel;
                        mainWindow.ModelCollection.Add(sqlModel);
                    }
                    // Resets to Idle only if nothing else changed the status during the load.
                    if (mainWindow.ThreadStatus == MainWindowViewModel.ActiveThreadStatus.Running)
                        mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle;
                }
                else
                {   // Change query type without new connection
                    // Active query is already SQL: its text is saved, an empty SQL query is added
                    // to the same model and the editor is cleared.
                    if (mainWindow.ActiveModel.ActiveQuery.QueryType == Service.SourceType.SourceSQL)
                    {
                        var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                        box.SelectAll();
                        mainWindow.ActiveModel.ActiveQuery.Text = box.Selection.Text;
                        mainWindow.ActiveModel.AddQuery("", Service.SourceType.SourceSQL, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        box.Selection.Text = "";
                    }
                    else
                    {
                        // The editor text is read before ActiveModel moves to the SQL model, so it
                        // lands on the query being left.
                        var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                        box.SelectAll();
                        // Non-null, since the outer branch was skipped only because
                        // FindModel("SQLViewModel") found a model.
                        QueryViewModelBasic sqlModel = mainWindow.FindModel("SQLViewModel");
                        mainWindow.ActiveModel.ActiveQuery.Text = box.Selection.Text;
                        mainWindow.ActiveModel = sqlModel;
                        mainWindow.ActiveModel.AddQuery("", Service.SourceType.SourceSQL, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        box.Selection.Text = "";
                    }
                }
            }
        }
        #endregion
        #region Text/Selection Changed Events
        /// <summary>
        /// Marks the active query unsaved on every edit, then recolors either the whole document or
        /// only the block around the caret.
        /// </summary>
        async private void queryEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.IsSaved = false;

            // The same handler is passed to TryColorSyntax below together with this box.
            var box = sender as RichTextBox;

            // t is filled only on the small-change path, for the block around the caret.
            TextRange t = null;

            // Only the first change's AddedLength is checked. Pasting 150 characters recolors the
            // whole document; typing one character takes the block path.
            if (e.Changes.Count > 0 && e.Changes.ToList()[0].AddedLength > 100)
            {

                // Coloring is queued on the dispatcher at Send priority and awaited before the
                // handler ends.
                await (this.Dispatcher).BeginInvoke(DispatcherPriority.Send, new Action( () =>
                {
                    // Whole-document range, from ContentStart to ContentEnd.
                    var documentRange = new TextRange(box.Document.ContentStart, box.Document.ContentEnd);
                    (queries.DataContext as QueryViewModelBasic).Markup.TryColorSyntax(box, new TextChangedEventHandler(queryEditor_TextChanged), documentRange);
                }));
            }
            else
            {
                // Cease of exception while text is empty
                if (box.Document != null && box.Document.Blocks.Count > 0)
                {
                    // Finds the block strictly around the caret, as the popup code does; when none
                    // matches, no coloring happens.
                    var current = box.CaretPosition;
                    var blocks = from x in box.Document.Blocks
                                 where (x.ContentStart.CompareTo(current) == -1 && x.ContentEnd.CompareTo(current) == 1)
                                 select x;
                    // With no matching block, t stays null and nothing is recolored.
                    var block = blocks.FirstOrDefault();

                    if (block != null)
                    {
                        // t spans the whole caret block, so the entire line is recolored, not only
                        // the changed characters.
                        t = new TextRange(block.ContentStart, block.ContentEnd);
                        // Strips existing formatting from the block so coloring starts from plain
                        // text.
                        t.ClearAllProperties();    // Clean style                    
                        // Coloring of the cleared block is queued at Send priority and awaited.
                        await (this.Dispatcher).BeginInvoke(DispatcherPriority.Send, new Action(() => (queries.DataContext as QueryViewModelBasic).Markup.TryColorSyntax(box, new TextChangedEventHandler(queryEditor_TextChanged), t)));
                    }
                }
            }
        }
        /// <summary>
        /// Opens the completion popup beside the caret and selects the first hint.
        /// </summary>
        private void ShowHelpPopup(Rect placement, RichTextBox box) // Query Helper
        {
            // The popup is a window resource shared by all tabs, so its target is set to the
            // current editor each time.
            var popup = (this.Resources["QueryHelp"] as System.Windows.Controls.Primitives.Popup);
            popup.PlacementTarget = box;
            // Moves the rectangle 10 left and 5 down: a caret rect at (120, 40) gives (110, 45),
            // same size.
            Rect newP = new Rect(placement.X - 10, placement.Y + 5, placement.Width, placement.Height);
            popup.PlacementRectangle = newP;
            popup.IsOpen = true;
            (popup.Child as ListBox).SelectedIndex = 0;
        }
        /// <summary>
        /// Stores the caret before the key is handled; the hint-list handlers restore it once focus
        /// has moved into the list.
        /// </summary>
        private void queryEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).CurrentPosition = (sender as RichTextBox).CaretPosition;
        }
        #endregion
        #region Query Helpers
        /// <summary>
        /// Filters the hint list by the text of the block around the caret (CurrentRange). When
        /// CurrentRange is null, Accepted is never set.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if ((this.DataContext as MainWindowViewModel).CurrentRange != null)
            {
                var currentText = (this.DataContext as MainWindowViewModel).CurrentRange.Text;
                // When the block holds '[', only the text from the last '[' to the end is matched.
                // "SELECT [Mea" gives "[Mea", so only names containing "[mea" in any case pass.
                if (currentText != "" && currentText.Contains('['))
                {
                    // LastIndexOf picks the bracket nearest the end, so earlier bracketed names in
                    // the same block are ignored.
                    int start = currentText.LastIndexOf('[');
                    // Line breaks become spaces and are trimmed, so a trailing newline in the
                    // block text does not break the match.
                    currentText = currentText.Substring(start, currentText.Length - start).Replace('\r', ' ').Replace('\n', ' ').Trim();
                    // Comparison is case-insensitive because both sides are lowercased.
                    if ((e.Item as LanguageObject).ObjectName.ToLower().Contains(currentText.ToLower()))
                        e.Accepted = true;
                    else
                        e.Accepted = false;
                }
                else if (currentText != "" && Char.IsUpper(currentText[0]))
                {
                    // Without '[', a block starting with an upper-case letter is matched as a
                    // whole. Blocks that are empty or start otherwise leave Accepted as it was.
                    currentText = currentText.Replace('\r', ' ').Replace('\n', ' ').Trim();
                    if ((e.Item as LanguageObject).ObjectName.ToLower().Contains(currentText.ToLower()))
                        e.Accepted = true;
                    else
                        e.Accepted = false;
                }
            }
        }   // Query Helper
        /// <summary>
        /// Handles keys pressed while the hint list has focus. Return inserts the chosen hint,
        /// Escape closes the popup, and any key other than Up or Down sends focus back to the
        /// editor.
        /// </summary>
        private void hintsSelector_KeyDown(object sender, KeyEventArgs e)
        {
            var popup = (this.Resources["QueryHelp"] as System.Windows.Controls.Primitives.Popup);
            var box = (popup.PlacementTarget as RichTextBox);
            // Puts the caret back where the last editor key-down left it, so text is inserted at
            // the typing point.
            box.CaretPosition = (this.DataContext as MainWindowViewModel).CurrentPosition;
            // Up and Down fall through the switch without action, so the ListBox moves its
            // selection itself.
            if (e.Key == Key.Down | e.Key == Key.Up | e.Key == Key.Escape | e.Key == Key.Return)
            {
                switch (e.Key)
                {
                    // Return closes the popup and, if a hint is selected, completes the word at
                    // the caret.
                    case Key.Return:
                        popup.IsOpen = false;
                        var item = sender as ListBox;
                        if (item != null)
                            if (item.SelectedItem != null)
                            {
                                // FindLastWord gives the partly typed word. It is removed from the
                                // lowercased hint so only the rest is inserted: "sel" with
                                // "SELECT" inserts "ect".
                                var textToInsert = Service.FindLastWord(box);
                                // Hints are always inserted in lower case, whatever the case of
                                // ObjectName.
                                var completeString = (item.SelectedItem as LanguageObject).ObjectName.ToLower();
                                // With no partial word the full lowercased hint is inserted.
                                if (textToInsert != "")
                                    box.CaretPosition.InsertTextInRun(completeString.Replace(textToInsert, ""));
                                else
                                    box.CaretPosition.InsertTextInRun(completeString);
                                // Moves the caret forward by the length of the text run after it,
                                // to the end of that run.
                                box.CaretPosition = box.CaretPosition.GetPositionAtOffset(box.CaretPosition.GetTextRunLength(LogicalDirection.Forward),
                                LogicalDirection.Forward);
                                // Gives focus back to the editor so typing can go on.
                                box.Focus();
                            }
                        break;
                    // Escape closes the popup without inserting and returns focus to the editor.
                    case Key.Escape:
                        popup.IsOpen = false;
                        box.Focus();
                        break;
                }
            }
            else
                ((((sender as ListBox).Parent as Popup).PlacementTarget) as RichTextBox).Focus();
        }  // Query Helper
        private void objExplorer_MouseMove(object sender, MouseEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Opens a query file; .mdx and .sql files get their matching connection dialog and are
        /// added as a query or as a new model's first query.
        /// </summary>
        async private void openQuery_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = DataContext as MainWindowViewModel;
            var openDialog = new System.Windows.Forms.OpenFileDialog();
            // Filter offers .mdx, .sql and .txt, but only .mdx and .sql lead to any action below.
            openDialog.Filter = "MDX File (*.mdx)|*.mdx|SQL File (*.sql)|*.sql|Text file (*.txt)|*.txt";
            openDialog.Title = "Open analytical query...";
            // A cancelled dialog leaves FileName empty, which the next test turns into no action.
            openDialog.ShowDialog();
            if (openDialog.FileName != "")
                if (openDialog.CheckFileExists == true)
                {
                    string extension;
                    string text;
                    // Extension runs from the last '.' to the end: "report.mdx" gives ".mdx". The
                    // comparisons below are case-sensitive, so ".MDX" matches neither branch.
                    extension = openDialog.FileName.Substring(openDialog.FileName.LastIndexOf('.'), openDialog.FileName.Length - openDialog.FileName.LastIndexOf('.'));
                    if (extension == ".mdx")
                    {
                        text = "";
                        // The whole file is read before the connection dialog, so a cancelled
                        // dialog throws the text away.
                        using (StreamReader OpenReader = File.OpenText(openDialog.FileName))
                        {
                            text = OpenReader.ReadToEnd();
                        }
                        var cb = new Connection(Service.SourceType.SourceOLAP);
                        cb.ShowDialog();
                        // Stops here when the connection dialog did not succeed.
                        if (!(cb.DataContext as ConnectionViewModel).ActionResult)
                            return;
                        // With any model active, the file becomes a new OLAP query on ActiveModel
                        // with the chosen connection.
                        if (mainWindow.ActiveModel != null)
                            mainWindow.ActiveModel.AddQuery(text, Service.SourceType.SourceOLAP, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        else
                        {
                            mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running;
                            // With no model active, the file text is passed to the new cube
                            // model's constructor as its starting query.
                            CubeViewModel cubeModel = new CubeViewModel((cb.DataContext as ConnectionViewModel).ServerName, (cb.DataContext as ConnectionViewModel).DatabaseName, (cb.DataContext as ConnectionViewModel).CatalogName, text);
                            await cubeModel.InitializeModelAsync();
                            if (cubeModel.ExceptionMessage == "")
                            {
                                mainWindow.ActiveModel = cubeModel;
                                mainWindow.ModelCollection.Add(cubeModel);
                            }
                            // Same guarded status reset as the other load paths.
                            if (mainWindow.ThreadStatus == MainWindowViewModel.ActiveThreadStatus.Running)
                                mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle;
                        }
                    }
                    else if (extension == ".sql")
                    {
                        // Same read as the .mdx branch, for SQL files.
                        text = "";
                        using (StreamReader OpenReader = File.OpenText(openDialog.FileName))
                        {
                            text = OpenReader.ReadToEnd();
                        }
                        var cb = new Connection(Service.SourceType.SourceSQL);
                        cb.ShowDialog();
                        // Stops when the SQL connection dialog did not succeed.
                        if (!(cb.DataContext as ConnectionViewModel).ActionResult)
                            return;
                        if (mainWindow.ActiveModel != null)
                            mainWindow.ActiveModel.AddQuery(text, Service.SourceType.SourceSQL, (cb.DataContext as ConnectionViewModel).ConnectionObject);
                        else
                        {
                            mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Running;
                            // SQLViewModel takes no query text here; the file text is set on its
                            // active query after a successful load.
                            SQLViewModel sqlModel = new SQLViewModel((cb.DataContext as ConnectionViewModel).ServerName, (cb.DataContext as ConnectionViewModel).DatabaseName);
                            await sqlModel.InitializeModelAsync();
                            if (sqlModel.ExceptionMessage == "")
                            {
                                // Set only when loading worked; on failure the text and model are
                                // both discarded.
                                sqlModel.ActiveQuery.Text = text;
                                mainWindow.ActiveModel = sqlModel;
                                mainWindow.ModelCollection.Add(sqlModel);
                            }
                            // Resets status only if it is still Running.
                            if (mainWindow.ThreadStatus == MainWindowViewModel.ActiveThreadStatus.Running)
                                mainWindow.ThreadStatus = MainWindowViewModel.ActiveThreadStatus.Idle;
                        }
                    }
                }
        }
        #region WPF event handlers
        /// <summary>
        /// Undo command handler; it acts on the RichTextBox that raised the command.
        /// </summary>
        private void ExecuteRTBUndo(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as RichTextBox).Undo();
        }
        /// <summary>
        /// Save command handler; same steps as the save buttons: copy editor text into the model,
        /// then save.
        /// </summary>
        private void ExecuteQuerySave(object sender, ExecutedRoutedEventArgs e)
        {
            var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
            (DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text = Service.GetQueryText(box);
            (DataContext as MainWindowViewModel).SaveActiveQuery();
        }
        #endregion
        /// <summary>
        /// Fills a newly loaded editor with the active query's text. Appending raises TextChanged,
        /// which marks the query unsaved and, for over 100 characters, colors the whole document.
        /// </summary>
        private void queryEditor_Loaded(object sender, RoutedEventArgs e)
        {
        (sender as RichTextBox).AppendText((DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text); // Makes markup available
        }
        /// <summary>
        /// Save button; does nothing when no model is active.
        /// </summary>
        private void saveQuery_Click(object sender, RoutedEventArgs e)
        {           
            if((DataContext as MainWindowViewModel).ActiveModel != null)
            {
                var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
                (DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text = Service.GetQueryText(box);
                (DataContext as MainWindowViewModel).SaveActiveQuery();
            }
        }

       

        /// <summary>
        /// Stores the text of each typed character. Key-up runs after text input, so PreviewKeyUp
        /// checks InputSymbol against Service.IgnoredSymbols; keys that produce no text leave the
        /// previous symbol.
        /// </summary>
        private void queryEditor_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).InputSymbol = e.Text;
        }

        /// <summary>
        /// Saves the editor text into the current active query before the model list opens, so it
        /// survives a model switch.
        /// </summary>
        private void models_DropDownOpened(object sender, EventArgs e)
        {
            var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
            (this.DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text = Service.GetQueryText(box);
        }

        private void settings_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Moves the window to the next accent, via the view model.
        /// </summary>
        private void accentSwitcher_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).NextAccent();
        }

        /// <summary>
        /// After the model list closes, the editor shows the active query of whichever model is now
        /// active.
        /// </summary>
        private void models_DropDownClosed(object sender, EventArgs e)
        {
            var box = (RichTextBox)Service.GetElementFromTabItemTemplate(this.queries, this.queries.ItemContainerGenerator, this.queries.SelectedContent, "queryEditor");
            // Full selection, so the assignment below replaces the whole document.
            box.SelectAll();
            box.Selection.Text = (this.DataContext as MainWindowViewModel).ActiveModel.ActiveQuery.Text;
        }
        
        /// <summary>
        /// Right-click copies the ObjectCode of the tree item already selected; the right click
        /// itself does not choose the item.
        /// </summary>
        private void objExplorer_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if((sender as TreeView).SelectedItem != null)
            Clipboard.SetText(((sender as TreeView).SelectedItem as SqxObject).ObjectCode);
        }
        
        /// <summary>
        /// Double-click variant of the Return path in hintsSelector_KeyDown: caret restore, popup
        /// close and the same partial-word completion.
        /// </summary>
        private void hintsSelector_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var popup = (this.Resources["QueryHelp"] as System.Windows.Controls.Primitives.Popup);
            var box = (popup.PlacementTarget as RichTextBox);
            // Restores the caret saved on the last editor key-down before inserting.
            box.CaretPosition = (this.DataContext as MainWindowViewModel).CurrentPosition;
            popup.IsOpen = false;
            var item = sender as ListBox;
            if (item != null)
                if (item.SelectedItem != null)
                {
                    // Partial word at the caret, removed from the lowercased hint before
                    // insertion, as in the Return path.
                    var textToInsert = Service.FindLastWord(box);
                    var completeString = (item.SelectedItem as LanguageObject).ObjectName.ToLower();
                    if (textToInsert != "")
                        box.CaretPosition.InsertTextInRun(completeString.Replace(textToInsert, ""));
                    else
                        box.CaretPosition.InsertTextInRun(completeString);
                    // Caret moves forward by the length of the text run after it, then focus
                    // returns to the editor.
                    box.CaretPosition = box.CaretPosition.GetPositionAtOffset(box.CaretPosition.GetTextRunLength(LogicalDirection.Forward),
                    LogicalDirection.Forward);
                    box.Focus();
                }
        }

        /// <summary>
        /// Closes the active query. If others remain, the first becomes active; if none remain, the
        /// model is disposed, dropped from the model list and ActiveModel cleared.
        /// </summary>
        private void queryCloser_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MainWindowViewModel).ActiveModel.QueryCollection.Remove((DataContext as MainWindowViewModel).ActiveModel.ActiveQuery);
            // Both the removal above and this count use the same ActiveModel. In the else branch,
            // the model is removed from ModelCollection before ActiveModel is set to null, because
            // the Remove call looks the model up through ActiveModel.
            if ((DataContext as MainWindowViewModel).ActiveModel.QueryCollection.Count > 0)
            {
                (DataContext as MainWindowViewModel).ActiveModel.ActiveQuery = (DataContext as MainWindowViewModel).ActiveModel.QueryCollection[0];
            }
            else
            {
                (DataContext as MainWindowViewModel).ActiveModel.Dispose();
                (DataContext as MainWindowViewModel).ModelCollection.Remove((DataContext as MainWindowViewModel).ActiveModel);
                (DataContext as MainWindowViewModel).ActiveModel = null;
            }
        }
    }
}
