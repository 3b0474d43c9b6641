using System;
using System.Windows;

namespace Melvavio.SlpVisitor
{
    /// <summary>
    /// WrongCommandLineParameterException is thrown, if the commandline parameter were 
    /// could not be used for some reasons
    /// </summary>
    public class WrongCommandLineParameterException : System.ApplicationException
    {

        public WrongCommandLineParameterException()
        {
        }

        public WrongCommandLineParameterException(string message): base(message)
        {
        }

        public WrongCommandLineParameterException(string message, Exception inner): base(message, inner)
        {
        }

        /// <summary>
        /// typ is not stored, so the exception keeps the default message.
        /// </summary>
        public WrongCommandLineParameterException(FieldType typ)
        {

        }
    }

    /// <summary>
    /// AskPapyrusException is thrown, if the query to Papyrus fails for some reason
    /// </summary>
    public class AskPapyrusException : System.ApplicationException
    {
        public AskPapyrusException()
        {
        }

        public AskPapyrusException(string message): base(message)
        {
        }

        public AskPapyrusException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// typ is not stored, so the exception keeps the default message.
        /// </summary>
        public AskPapyrusException(FieldType typ)
        {

        }
    }

    /// <summary>
    /// Exception for no optional printer found
    /// </summary>
    public class NoPrinterFoundException : System.ApplicationException
    {
        public NoPrinterFoundException()
        {
        }

        public NoPrinterFoundException(string message)
            : base(message)
        {
        }

        public NoPrinterFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception for not found Template
    /// </summary>
    public class NoTemplateFoundException : System.ApplicationException
    {
        public NoTemplateFoundException()
        {
        }

        public NoTemplateFoundException(string message)
            : base(message)
        {
        }

        public NoTemplateFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// FatalException shuts the software down and should always inform the user about the cause
    /// </summary>
    public class FatalException : System.ApplicationException
    {
        public FatalException()
        {
        }

        public FatalException(string message)
            : base(message)
        {
        }

        public FatalException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// usual WPF App claas
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// the app class contains the dispatcher for errors and exceptions
        /// </summary>
        public App()
        {
            // Only exceptions on the UI dispatcher thread reach this handler. Registering in the
            // constructor covers startup as well.
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // One level of wrapping is removed, e.g. a TargetInvocationException around the real
            // error. The type checks below need the exact type, so subclasses fall into the last
            // branch.
            Exception ex = e.Exception.InnerException ?? e.Exception;

            if (ex.GetType() == typeof(NoPrinterFoundException))
            {
                MessageBox.Show(ex.Message,
                       "SlpVisitor", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (ex.GetType() == typeof(FatalException))
            {
                MessageBox.Show(ex.Message,
                       "SlpVisitor", MessageBoxButton.OK, MessageBoxImage.Hand);
            } 
            else if (ex.GetType() == typeof(NoTemplateFoundException))
            {
                MessageBox.Show(ex.Message,
                       "SlpVisitor", MessageBoxButton.OK, MessageBoxImage.Hand);

                // öffne Designer
                System.Diagnostics.Process.Start("SlpVisitorDesigner.exe");
            }
            else // alle anderen Fehler
            {
                // The message comes from the inner exception, but the stack trace comes from the
                // outer one.
                string errorMessage = string.Format("An unhandled exception occurred: {0}\n{1}", ex.Message, e.Exception.StackTrace);
                MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Marking the exception handled stops the process from crashing. Closing the main
            // window then ends the session after every error; before there is one, the
            // application is shut down.
            e.Handled = true;
            if (Current.MainWindow != null)
                Current.MainWindow.Close();
            else
                Current.Shutdown();
        }
    }
}
