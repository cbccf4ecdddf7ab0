// Stands in for the interop interface of the outside process engine (COM library QFProcessRunnerLib, class
// {4A7CCBA4-AA0B-4F1D-BF18-579A40476715}). Its interface id is not known here, so the real engine can't be bound;
// the app setting UseTestItemProcessor selects the runtime's own Test/TestItemProcessor instead.
namespace QFProcessRunnerLib
{
    /// <summary>
    /// Runs named process configurations on pages and electronic documents. Tokens travel in the token file
    /// (.qft) and messages in the message file (.qfm) next to the output.
    /// </summary>
    public interface IItemProcessor
    {
        bool IsConfigurationLoaded(string configurationName);
        void LoadConfiguration(string configurationName, string configurationXml);
        void LoadConfigurationFile(string configurationName, string configurationFile);
        ProcessingResult ProcessPage(string configurationName, string outputDirectory, string uniqueID, int lPageNumber, string imageFile, string textFile, string locationFile, string tokenFile, string annotationFile);
        string ProcessXml(string configurationName, string outputDirectory, string uniqueID, string objectXml);
        ProcessingResult ProcessElectronicDocument(string bstrConfigurationName, string bstrOutputDirectory, string bstrUniqueID, string bstrElectronicFile);
    }
}
