namespace Commons.Enums
{
    /// <summary>
    /// States of a card's print job. The program reads one state under several names (the print
    /// screen, the cards and the result screen were written apart), so those names share a value.
    /// </summary>
    public enum PrintingStatusEnum
    {
        Unknown,
        None,

        /// <summary>
        /// Waiting in line: sent, not yet printing.
        /// </summary>
        Pending,
        Started = Pending,
        Queuing = Pending,
        Waiting = Pending,
        WAITING = Pending,

        Downloading,

        Printing,
        Rendering = Printing,
        PRINTING = Printing,

        /// <summary>
        /// Paused by the spooler or the card; the print screen keeps the card's previous look.
        /// </summary>
        Paused,
        Hold = Paused,

        /// <summary>
        /// Paused by the user from the print screen.
        /// </summary>
        UserPause,

        Printed,
        Finished = Printed,
        Done = Printed,

        PrintingFailed,
        Failure = PrintingFailed,
        Failed = PrintingFailed,

        Cancelled,
        Canceled = Cancelled,

        Error,
        OutOfPaper,
        PrinterRequiringNewPaper = OutOfPaper,
        PaperJam,
        NoToner,
        NotResponding,
        RequiringUserIntervention,
        PrintingSoftwareWaitingIntervention = RequiringUserIntervention,
        WaitingOnUser
    }
}
