namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using System.IO;
    using Rest = Models.Rest;

    /// <summary>
    /// Document data retriever interface.
    /// </summary>
    public interface IDocumentDataRetriever
    {
        /// <summary>
        /// Gets the data provider.
        /// </summary>
        /// <value>
        /// The data provider.
        /// </value>
        object DataProvider { get; }

        /// <summary>
        /// Gets the name of the document.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        string DocumentName { get; }

        /// <summary>
        /// Gets the document class.
        /// </summary>
        /// <value>
        /// The document class.
        /// </value>
        string DocumentClass { get; }

        /// <summary>
        /// Gets the batch identifier.
        /// </summary>
        /// <value>
        /// The batch identifier.
        /// </value>
        string BatchId { get; }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>
        /// The session.
        /// </value>
        string Session { get; }

        /// <summary>
        /// Gets the extension.
        /// </summary>
        /// <value>
        /// The extension.
        /// </value>
        string Extension { get; }

        /// <summary>
        /// Gets the template.
        /// </summary>
        /// <value>
        /// The template.
        /// </value>
        string Template { get; }

        /// <summary>
        /// Gets the folder path.
        /// </summary>
        /// <value>
        /// The folder path.
        /// </value>
        string FolderPath { get; }

        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        string Volume { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is electronic document.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is electronic document; otherwise, <c>false</c>.
        /// </value>
        bool IsElectronicDocument { get; }

        /// <summary>
        /// Gets the page count.
        /// </summary>
        /// <value>
        /// The page count.
        /// </value>
        int PageCount { get; }

        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        string Comment { get; }

        /// <summary>
        /// Gets the geo data.
        /// </summary>
        /// <value>
        /// The geo data.
        /// </value>
        byte[] GeoData { get; }

        /// <summary>
        /// Gets the geo text.
        /// </summary>
        /// <value>
        /// The geo text.
        /// </value>
        string GeoText { get; }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <value>
        /// The field values.
        /// </value>
        IEnumerable<KeyValuePair<string, object>> FieldValues { get; }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        /// <value>
        /// The tag values.
        /// </value>
        IEnumerable<KeyValuePair<string, string>> Tags { get; }

        /// <summary>
        /// Gets the electronic file.
        /// </summary>
        /// <returns>The <see cref="Stream"/> containing the file.</returns>
        Stream GetElectronicFile();

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The <see cref="Stream"/> containing the image.</returns>
        Stream GetImageStream(int pageNumber);

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The <see cref="Stream"/> containing the text.</returns>
        Stream GetTextStream(int pageNumber);

        /// <summary>
        /// Gets the locations.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The <see cref="Stream"/> containing the locations.</returns>
        Stream GetLocationsStream(int pageNumber);

        /// <summary>
        /// Gets the annotations.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The array of annotations.</returns>
        IEnumerable<Rest.Annotation> GetAnnotations(int pageNumber);

        /// <summary>
        /// Gets the annotations XML.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The annotation XML.</returns>
        string GetAnnotationsXml(int pageNumber);

        /// <summary>
        /// Gets the document messages.
        /// </summary>
        /// <returns>The array of messages.</returns>
        IEnumerable<Rest.Message> GetDocumentMessages();

        /// <summary>
        /// Determines whether a page contains text.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>If the page contains text, <c>true</c>; otherwise <c>false</c>.</returns>
        bool HasText(int pageNumber);

        /// <summary>
        /// Determines whether a page contains an image.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>If the page contains an image, <c>true</c>; otherwise <c>false</c>.</returns>
        bool HasImage(int pageNumber);

        /// <summary>
        /// Determines whether a page contains annotations.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="isXml">If the annotations are stored as XML.</param>
        /// <returns>If the page contains annotations, <c>true</c>; otherwise, <c>false</c>.</returns>
        bool HasAnnotations(int pageNumber, out bool isXml);
    }
}
