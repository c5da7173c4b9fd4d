namespace iPrint
{
    public enum IPrintIniUserPrintersEnum
	{
	    /// <summary>
	    /// The real choices are 0 to 3. The initialize value lies well outside them, so it cannot
	    /// collide.
	    /// </summary>
	    IPRINT_INI_USER_PRINTERS_WINDOWS_DEFAULT	= 0,
	    IPRINT_INI_USER_PRINTERS_TRY_USER			= 1,
	    IPRINT_INI_USER_PRINTERS_ONLY				= 2,
	    IPRINT_INI_USER_PRINTERS_WORKSTATION_ONLY	= 3,
	    IPRINT_INI_USER_PRINTERS_INITIALIZE			= 1003 ///< default value and used to decide on the need to read the ini files
	}

    public enum TrayJobStateEnum
    {
        TRAY_JOB_STATE_SUBMIT_FAILED = 7,
        TRAY_JOB_STATE_SUBMITTED = 8,
    }
}
