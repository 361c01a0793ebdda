namespace MiteTec.Model
{
    /// <summary>
    /// The XML namespace of the model's data contracts.
    /// </summary>
    public static class NameSpace
    {
        public const string ModelNameSpace = "http://schemas.mitetec.com/pathconnect/2008/08";
    }
}
