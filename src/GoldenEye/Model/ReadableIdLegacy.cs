namespace GoldenEye.Model
{
    using System.Collections.Generic;
    using System.Linq;

    using GoldenEye.Common;
    using GoldenEye.Model.LegacyXmlTCC;

    /// <summary>
    /// Legacy format: the first search property that holds text, Name before AutomationId before
    /// ClassName, e.g. "Ok". The control type is appended later by AppendControlTypeToTcxID ("OkButton").
    /// Duplicates read "Ok", "Ok1", "Ok2"; indexes "Ok", "Ok_1".
    /// </summary>
    public class ReadableIdLegacy : IReadableId
    {
        public ReadableIdLegacy(ITopCatResource resource)
        {
            string text = new[] { resource.Name, resource.AutomationId, resource.ClassName }.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
            this.ReadableId = PropertyValidator.ValidationForSaveAndRename(text ?? string.Empty);
        }

        public ReadableIdLegacy(string tcxId)
        {
            this.ReadableId = tcxId;
        }

        public string ReadableId { get; private set; }

        public static implicit operator string(ReadableIdLegacy readableId)
        {
            return readableId.ReadableId;
        }

        /// <summary>
        /// Appends each resource's control type to its TcxID, except where the user chose the ID.
        /// </summary>
        public static void AppendControlTypeToTcxID(IEnumerable<ITopCatResource> resources)
        {
            foreach (ITopCatResource resource in resources.Where(r => !r.HasUserModifiedId))
            {
                resource.TcxID += resource.ControlType;
            }
        }

        public string AppendIndex(int index)
        {
            return index == 0 ? this.ReadableId : this.ReadableId + "_" + index;
        }

        public string AppendIndexInDuplicateLabelFormat(int index)
        {
            return index == 0 ? this.ReadableId : this.ReadableId + index;
        }
    }
}
