namespace GoldenEye.Model
{
    using System.Linq;

    using GoldenEye.Model.LegacyXmlTCC;

    /// <summary>
    /// Improved format: the control type, then the legacy ID made from the search properties,
    /// e.g. "Button_Ok". Duplicates read "Button_Ok",
    /// "Button_Ok_2"; indexes "Button_Ok", "Button_Ok_Index1".
    /// </summary>
    public class ReadableIdImproved : IReadableId
    {
        public ReadableIdImproved(ITopCatResource resource)
        {
            var parts = new[] { resource.ControlType ?? string.Empty, new ReadableIdLegacy(resource).ReadableId };
            this.ReadableId = string.Join("_", parts.Where(s => s.Length > 0));
        }

        public ReadableIdImproved(string tcxId)
        {
            this.ReadableId = tcxId;
        }

        public string ReadableId { get; private set; }

        public string AppendIndex(int index)
        {
            return index == 0 ? this.ReadableId : this.ReadableId + "_Index" + index;
        }

        public string AppendIndexInDuplicateLabelFormat(int index)
        {
            return index == 0 ? this.ReadableId : this.ReadableId + "_" + (index + 1);
        }
    }
}
