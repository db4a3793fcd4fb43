namespace Jalnetro.NetWork
{
    /// <summary>
    /// What a download is for. Character packages are the only kind.
    /// </summary>
    public enum ProgessType
    {
        augmenter
    }
}
