/*
 * Builds the metadata part of the picker tree. A metadata group node copies its Id, recurses into
 * nested metadata groups, then adds one leaf per metadata device. This puts each group's subgroups
 * ahead of its devices.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class MetadataGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public MetadataGroupTreeNodeViewModel(ConfigurationItems.MetadataGroup metadataGroup) : base(metadataGroup)
        {
            Id = metadataGroup.Id;

            foreach (var subgroup in metadataGroup.MetadataGroupFolder.MetadataGroups)
            {
                AddChild(new MetadataGroupTreeNodeViewModel(subgroup));
            }

            foreach (var metadata in metadataGroup.MetadataFolder.Metadatas)
            {
                AddChild(new MetadataTreeNodeViewModel(metadata));
            }
        }
    }

    /// <summary>
    /// Leaf node for a single metadata device, also reused by hardware nodes, with the metadata
    /// device icon.
    /// </summary>
    public class MetadataTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public MetadataTreeNodeViewModel(ConfigurationItems.Metadata metadata) : base(metadata)
        {
            Id = metadata.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Metadata_device.ico";
    }
}
