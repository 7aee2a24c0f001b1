namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The commands that the control word written to the drive asks for.</summary>
    public class WriteCommandArgs
    {
        public bool RunCommand { get; set; }

        public bool FaultResetCommand { get; set; }

        public bool CoastToStopCommand { get; set; }

        public bool PreHeatingCommand { get; set; }

        public bool SecondMotorSelectionCommand { get; set; }

        public bool SmallMotorTestCommand { get; set; }
    }
}
