/*
 * Keeps a RichTextBox's typed text in step with the Text of the Query object bound to it, through
 * an attached property and two preview input handlers. It also holds a timer-based helper that
 * runs an action later on the UI thread, and static routed commands for undo and save. The
 * attached property's change callback is what wires the handlers. After that, each keystroke edits
 * the bound query directly: typed characters are appended and Backspace removes the final
 * character.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SQX.DataModel;
using static SQX.DataModel.Service;


namespace SQX.ViewModel
    {
    public class RichTextBoxHelper : DependencyObject
        {
        #region *** FIELDS ***

        /// <summary>
        /// The property value itself is never read back into the box. Its change callback is what
        /// hooks the box's keyboard events, and its binding expression is how the handlers find the
        /// bound Query.
        /// </summary>
        public static DependencyProperty DocumentTextProperty =
                                               DependencyProperty.RegisterAttached("DocumentText",
                                                                                   typeof(string),
                                                                                   typeof(RichTextBoxHelper),
                                                                                   new FrameworkPropertyMetadata(OnDocumentTextChanged));

        #endregion

        #region *** METHODS ***

        public static string GetDocumentText(FrameworkElement fe)
            {
            return (string)fe.GetValue(DocumentTextProperty);
            }

        public static void SetDocumentText(FrameworkElement fe, string value)
            {
            fe.SetValue(DocumentTextProperty, value);
            }

        private static void OnDocumentTextChanged(DependencyObject obj,
                                                  DependencyPropertyChangedEventArgs e)
            {
            RichTextBox box = (RichTextBox)obj;
            // Handlers are removed before being added, so an empty value arriving more than once
            // leaves exactly one subscription of each handler instead of stacking duplicates.
            if(e.NewValue.ToString() == "")
                {
                box.PreviewTextInput -= new TextCompositionEventHandler(box_PreviewTextInput);
                box.PreviewKeyUp -= new KeyEventHandler(box_PreviewKeyUp);
                box.PreviewTextInput += new TextCompositionEventHandler(box_PreviewTextInput);
                box.PreviewKeyUp += new KeyEventHandler(box_PreviewKeyUp);
                }
            }

        private static void box_PreviewKeyUp(object sender, KeyEventArgs e)
            {
            RichTextBox richbox = sender as RichTextBox;
            if(e.Key == Key.Back)
                {
                // Backspace trims the end of the query text whatever the caret position: "SELEC"
                // becomes "SELE". An empty text is left unchanged.
                Query query = richbox.GetBindingExpression(RichTextBoxHelper.DocumentTextProperty).DataItem as Query;

                string txt = query.Text;
                if(!(txt.Length < 1))
                    query.Text = txt.Substring(0, txt.Length - 1);
                }
            }

        private static void box_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
            UpdateText(sender as RichTextBox,e.Text);
            }

        /// <summary>
        /// Appends the composed input to the bound query's Text, for example "SELEC" plus "T" gives
        /// "SELECT". It does nothing while the box has no document.
        /// </summary>
        private static void UpdateText(RichTextBox box, string element)
            {
            if(box.Document != null)
                {
                String txt = (box.GetBindingExpression(RichTextBoxHelper.DocumentTextProperty).DataItem as Query).Text;
                (box.GetBindingExpression(RichTextBoxHelper.DocumentTextProperty).DataItem as Query).Text = txt + element;
                }
            }

        #endregion
        }

    /// <summary>
    /// Runs an action once after a delay, and each new call to Defer restarts the wait. The action
    /// is dispatched to the application's UI thread.
    /// </summary>
    public class DeferredAction : IDisposable
        {
        #region *** FIELDS ***

        private System.Threading.Timer timer;

        #endregion

        #region *** CONSTRUCT ***

        private DeferredAction(Action action)
            {
            timer = null;
            // A timer built with only a callback does not start, so nothing runs until Defer sets
            // a due time. The callback blocks its pool thread until the dispatcher has run the
            // action.
            timer = new System.Threading.Timer((param) =>
            {
                              Application.Current.Dispatcher.Invoke(action);
            });
            }

        #endregion

        #region *** METHODS ***

        public static DeferredAction Create(Action action)
            {
            if(action == null)
                {
                throw new ArgumentNullException("action");
                }
            return new DeferredAction(action);
            }

        /// <summary>
        /// A period of -1 milliseconds means the timer fires once rather than repeating. Calling
        /// again before it fires replaces the pending delay.
        /// </summary>
        public void Defer(TimeSpan delay)
            {
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
            }
        /// <summary>
        /// Implement dispose pattern
        /// </summary>
        public void Dispose()
            {
            Dispose(false);
            }

        protected virtual void Dispose(bool isDisposed)
            {
            if(!isDisposed)
                {
                timer.Dispose();
                //Supress Finalization of the object by the GC
                GC.SuppressFinalize(this);
                GC.Collect();
                }
            }
        #endregion
        }

    public static class Command
        {
        /// <summary>
        /// Static instances let XAML command bindings and code refer to the same command objects.
        /// </summary>
        public static RoutedCommand RTBUndo = new RoutedCommand();

        public static RoutedCommand QuerySave = new RoutedCommand();
        }
}
