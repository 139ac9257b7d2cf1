/// <summary>
/// Makes a ParseException's protected HResult readable through a public method.
/// </summary>
internal class MyException : ParseException
{
    // Public Methods
    public int GetHResult() => this.HResult;
}
