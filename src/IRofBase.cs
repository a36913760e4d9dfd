namespace Game
{
    /// <summary>
    /// Implemented by rows that read themselves from raw bytes starting at an offset.
    /// </summary>
    public interface IRofBase
    {
        int ReadBody(byte[] rData, int nOffset);
    }
}
