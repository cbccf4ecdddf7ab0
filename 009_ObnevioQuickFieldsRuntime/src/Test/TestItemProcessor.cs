/*
 * Stub item processor for tests. Configuration loading does nothing and always reports success,
 * and page results are chosen from substrings of the configuration name, image file and unique ID,
 * with no real processing.
 */
using System;
using System.Linq;
using QFProcessRunnerLib;
namespace Obnevio.QuickFields.Runtime.Test
{
    class TestItemProcessor : IItemProcessor
    {
        public bool IsConfigurationLoaded(string configurationName)
        {
            return true;
        }

        public void LoadConfiguration(string configurationName, string configurationXml)
        {
        }

        public void LoadConfigurationFile(string configurationName, string configurationFile)
        {
        }

        public ProcessingResult ProcessPage(string configurationName, string outputDirectory, string uniqueID, int lPageNumber, string imageFile, string textFile, string locationFile, string tokenFile, string annotationFile)
        {
            // The NoEnd and Fixed checks come first, so they win over the Test branch when a name
            // matches both.
            if (configurationName.Contains("NoEnd") && imageFile.Contains("NoEnd"))
            {
                return ProcessingResult.CriteriaSatisfied;
            }
            else if (configurationName.Contains("Fixed") && imageFile.Contains("Fixed"))
            {
                return ProcessingResult.CriteriaSatisfied;
            }
            else if (configurationName.Contains("Test"))
            {
                int number = 0;
                // uniqueID must be at least five characters long, or Substring throws. The rest is
                // parsed as a number, and if parsing fails it stays 0, which yields None below.
                int.TryParse(uniqueID.Substring(5), out number);
                if (configurationName.Contains("Identification"))
                {
                    // Identification configurations succeed on odd positive numbers: 7 gives
                    // CriteriaSatisfied, 8 gives None.
                    return number <= 0 || number % 2 != 1 ? ProcessingResult.None : ProcessingResult.CriteriaSatisfied;
                }
                else
                {
                    // Other Test configurations succeed on perfect squares. For 9, (int)Math.Sqrt
                    // gives 3 and 3*3 is 9, so the result is CriteriaSatisfied; for 10, 3*3 is 9,
                    // not 10, so the result is None.
                    return number <= 0 || (int)Math.Sqrt(number) * (int)Math.Sqrt(number) != number ? ProcessingResult.None : ProcessingResult.CriteriaSatisfied;
                }
            }
            else
            {
                return ProcessingResult.None;
            }

        }

        public string ProcessXml(string configurationName, string outputDirectory, string uniqueID, string objectXml)
        {
            return string.Empty;
        }

        public ProcessingResult ProcessElectronicDocument(string bstrConfigurationName, string bstrOutputDirectory, string bstrUniqueID, string bstrElectronicFile)
        {
            return ProcessingResult.None;
        }
    }
}
