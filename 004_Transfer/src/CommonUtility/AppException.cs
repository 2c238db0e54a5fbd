/*
 * Carries its own error text in ErrorMessage. The text is set either from a wrapped exception, as
 * its message, a colon and its stack trace, or from a plain string.
 */
namespace CommonUtility
{
    using System ;

    public class AppException : ApplicationException
    {
        private string errorMessage;

        public AppException ( Exception exception )
        {
            this.errorMessage = exception.Message + ":" + exception.StackTrace ;
        }

        public AppException ( string message )
        {
            this.errorMessage = message ;
        }

        public string ErrorMessage
        {
            get { return this.errorMessage ; }
            set { this.errorMessage = value ; }
        }
    }
}
