/*
 * Declares the enums shared by the scope code, from control and trace kinds to scope type and
 * state. Several give one number two names, and some start at -1 for None, so that the zero
 * default is a usable choice.
 */
namespace ScopeCommon
{
    using System;

    [Serializable]
    public enum ValueControlType
    {
        Unassigned,
        Combobox,
        NumericUpDown,
        /// <summary>
        /// ComboBox is a second name for Combobox (1), so TextBox takes the next value, 2.
        /// </summary>
        ComboBox = Combobox,
        TextBox
    }    
    
    public enum ScalingType
    {
       Auto,            
       User
    }
    public enum ZeroPosition
    {
        Center,
        Bottom,
        Free,                       
    }   
   
    /// <summary>
    /// Scope trigger list.
    /// </summary>
    public enum TriggersList
    {
        TriggerStart,
        TriggerStop
    }

    /// <summary>
    /// Scope Trace display types.
    /// </summary>
    public enum TraceDisplayType
    {
        /// <summary>
        /// None is -1, so default(TraceDisplayType) is Time, not None; Frequency below shares FFT's
        /// value 2.
        /// </summary>
        None = -1,
        Time = 0,
        dyDt = 1,
        FFT = 2,
        Frequency = FFT
    }

    public enum StartStop
    {
        Start,
        Stop
    }

    public enum ServiceStates
    {
        None,
        ExecuteServiceAsked,
        ExecutionSucceeded,
        ExecutionFailed
    }

    public enum TraceType
    {
        Free,
        Imported,
        Acquired,
        /// <summary>
        /// Live shares Acquired's value 2, so None after it is 3, and the default value 0 is Free.
        /// </summary>
        Live = Acquired,
        None
    }

    public enum WindowType
    {
        WINDOW_CARBOX, 	//Carbox
	    WINDOW_HAMMING, //Hamming
	    WINDOW_HANNING, //Hanning
	    WINDOW_BLACKMAN //Blackman
    }

    public enum WidgetAction
    {
        Add,
        Edit,
        Delete
    }
    public enum WidgetType
    {
        Sampling,
        Channel,
        Settings,
        Trigger,
        CaptureData,
        Trace
    }

    public enum TextBoxType
    {
        None,
        Byte16,
        Byte32
    }
    public enum ScopeType
    {
        None = -1,
        SlowScope = 0,
        FastScope = 1,
        Slow = SlowScope,
        Fast = FastScope
    }

    public enum ScopeStates
    {
        /// <summary>
        /// NONE is -1, so STOPPED is 0 and is the default value.
        /// </summary>
        NONE = -1,
        STOPPED,
        WAITING,
        TRIGGERING,
        READY
    }

    public enum TriggerType
    {
        Standard,
        Expert
    }
}
