namespace iPrint.Net
{
    public enum iResult
    {
        SUCCESS = 0,
        FAILURE = 1
    }

    public enum iStatus
    {
        SUCCESS = 0,
        WARNING,
        WEBSERVICEEXCEPTION,
        INVALIDSERVER,
        UNREACHABLE,
        INTERNAL_SERVER_ERROR,
        NO_PRINTERS_AT_SERVER,
        DOCUMENT_ERROR,
        PERMISSION_DENIED,
        PRINTER_ERROR
    }

    /// <summary>
    /// Outcome of a call. Setting Status sets Result too: SUCCESS only for iStatus.SUCCESS.
    /// </summary>
    public class iReturnStatus
    {
        private iStatus _status = iStatus.SUCCESS;

        public iResult Result { get; set; }

        public iStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                Result = (value == iStatus.SUCCESS) ? iResult.SUCCESS : iResult.FAILURE;
            }
        }

        /// <summary>
        /// The server's or printer's own code behind the status, such as an HTTP or IPP status.
        /// </summary>
        public int ErrorCode { get; set; }

        public bool IsSuccess
        {
            get { return Result == iResult.SUCCESS; }
        }

        public void SetStatus(iStatus status)
        {
            SetStatus(status, 0);
        }

        public void SetStatus(iStatus status, int errorCode)
        {
            Status = status;
            ErrorCode = errorCode;
        }

        public static iReturnStatus SuccessStatus()
        {
            return new iReturnStatus();
        }
    }
}
