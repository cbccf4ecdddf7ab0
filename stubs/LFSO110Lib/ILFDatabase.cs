// Stands in for the repository's COM interop library LFSO110Lib: ILFDatabase, a repository.
namespace LFSO110Lib
{
    public interface ILFDatabase
    {
        string Name { get; }

        string GUID { get; }

        ILFServer Server { get; }

        ILFTemplate GetTemplateByID(int id);

        ILFTemplate GetTemplateByName(string name);

        ILFCollection GetAllTemplates();

        ILFTemplateField GetTemplateFieldByID(int id);

        ILFTemplateField GetTemplateFieldByName(string name);

        ILFCollection GetAllTemplateFields();

        ILFTag GetTagByID(int id);

        ILFTag GetTagByName(string name);

        ILFVolume GetVolumeByID(int id);

        ILFVolume GetVolumeByName(string name);

        ILFCollection GetWritableVolumes();

        ILFCommonStamp GetPublicStampByID(int id);
    }
}
