namespace GoldenEye.Model
{
    using System.Linq;

    using GoldenEye.Common;
    using GoldenEye.Model.LegacyXmlTCC;

    /// <summary>
    /// Improved format: the control type, then the first search property that holds text, Name
    /// before AutomationId before ClassName, e.g. "Button_Ok". Duplicates read "Button_Ok",
    /// "Button_Ok_2"; indexes "Button_Ok", "Button_Ok_Index1".
    /// </summary>
    public class ReadableIdImproved : IReadableId
    {
        public ReadableIdImproved(ITopCatResource resource)
        {
            var parts = new[] { resource.ControlType, new[] { resource.Name, resource.AutomationId, resource.ClassName }.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)) };
            this.ReadableId = PropertyValidator.ValidationForSaveAndRename(string.Join("_", parts.Where(s => !string.IsNullOrWhiteSpace(s))));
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
