namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Severity of an error the services manager passes on to the frame, lowest first. The parts
    /// name the same levels under the spellings of their own versions, so each spelling is an
    /// alias of one level.
    /// </summary>
    public enum ErrorLevel
    {
        Information,
        Warning,
        Error,
        CriticalError,
        FatalError,

        eInformation = Information,
        Info = Information,
        info = Information,
        INFO = Information,
        INF = Information,
        INFORMATION = Information,
        INFORMATIVE = Information,
        ErrLvlInf = Information,
        Error_Info = Information,
        VALID = Information,
        NON = Information,
        Resume = Information,
        eWarning = Warning,
        warning = Warning,
        WARNING = Warning,
        Mild = Warning,
        NonBlockingError = Warning,
        ErrLvlMsg = Warning,
        ERROR = Error,
        EL_ERROR = Error,
        Important = Error,
        ErrorLevelMediumII = Error,
        Critical = CriticalError,
        ERROR_CRITICAL = CriticalError,
        Blocking = CriticalError,
        Stop = CriticalError,
        Fatal = FatalError,
    }
}
