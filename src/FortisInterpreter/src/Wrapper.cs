namespace FortisInterpreter.src
{
    /// <summary>
    /// The wrapper library's functions as the executor names them: the same exports, in the same
    /// forms, as the Atlas wrapper functions that the ATS48Plus interpreter declares.
    /// </summary>
    public class Wrapper : Ats48PlusInterpreter.WrapperFunctions
    {
    }
}
