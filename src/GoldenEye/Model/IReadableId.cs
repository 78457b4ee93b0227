namespace GoldenEye.Model
{
    /// <summary>
    /// A TcxID in one of the ID formats, with that format's forms for indexes and duplicate labels.
    /// </summary>
    public interface IReadableId
    {
        string ReadableId { get; }

        string AppendIndex(int index);

        string AppendIndexInDuplicateLabelFormat(int index);
    }
}
