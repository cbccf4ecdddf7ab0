using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Models;
using Rest = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.BriviZo.Services
{
    /// <summary>
    /// Hands a captured document to the repository storer: its name, folder, template, field values (the
    /// "_Field.NAME_" tokens), tags (the "_Tag.NAME_" tokens, their values the comments), electronic file and the
    /// image, text, word-location and annotation files of its pages (the annotation files hold annotation XML), its
    /// geodata and its processing messages.
    /// </summary>
    public class DocumentDataRetriever : IDocumentDataRetriever
    {
        private const string TagTokenPrefix = "_Tag.";

        private readonly Document document;

        public DocumentDataRetriever(Document document)
        {
            this.document = document;
        }

        public object DataProvider => document;

        public string DocumentName => document.Name;

        public string DocumentClass => document.DocumentClass;

        public string BatchId => document.BatchID;

        public string Session => document.SessionConfiguration?.Name;

        public string Extension => Path.GetExtension(document.ElectronicDocumentFile ?? string.Empty).TrimStart('.');

        public string Template => document.Template;

        public string FolderPath => document.Path;

        public string Volume => document.Volume;

        public bool IsElectronicDocument => !string.IsNullOrEmpty(document.ElectronicDocumentFile) && File.Exists(document.ElectronicDocumentFile);

        public int PageCount => document.PageCount;

        public string Comment => document.VersionComment;

        /// <summary>The geodata and its text the scan engine set as the "_GeoData_" and "_GeoText_" tokens.</summary>
        public byte[] GeoData => document.Tokens.TryGetValue("_GeoData_", out object geoData) ? geoData as byte[] : null;

        public string GeoText => document.Tokens.TryGetValue("_GeoText_", out object geoText) ? geoText as string : null;

        public IEnumerable<KeyValuePair<string, object>> FieldValues => document.Fields.Select(f => new KeyValuePair<string, object>(f.Name, f.Value)).ToList();

        public IEnumerable<KeyValuePair<string, string>> Tags => document.Tokens
            .Where(t => t.Key.StartsWith(TagTokenPrefix, StringComparison.Ordinal) && t.Key.EndsWith("_", StringComparison.Ordinal) && t.Key.Length > TagTokenPrefix.Length + 1)
            .Select(t => new KeyValuePair<string, string>(t.Key.Substring(TagTokenPrefix.Length, t.Key.Length - TagTokenPrefix.Length - 1), t.Value?.ToString()))
            .ToList();

        public Stream GetElectronicFile()
        {
            return File.OpenRead(document.ElectronicDocumentFile);
        }

        public Stream GetImageStream(int pageNumber)
        {
            return OpenPageFile(GetPage(pageNumber).ImageFile);
        }

        public Stream GetTextStream(int pageNumber)
        {
            return OpenPageFile(GetPage(pageNumber).TextFile);
        }

        public Stream GetLocationsStream(int pageNumber)
        {
            return OpenPageFile(GetPage(pageNumber).LocationFile);
        }

        /// <summary>The page's annotations are read as XML (see GetAnnotationsXml), so there are no objects.</summary>
        public IEnumerable<Rest.Annotation> GetAnnotations(int pageNumber)
        {
            return Enumerable.Empty<Rest.Annotation>();
        }

        public string GetAnnotationsXml(int pageNumber)
        {
            return File.ReadAllText(GetPage(pageNumber).AnnotationFile);
        }

        /// <summary>The document's processing messages (its error list).</summary>
        public IEnumerable<Rest.Message> GetDocumentMessages()
        {
            return document.Errors.Select(e => new Rest.Message
            {
                Type = (e.IsError ? MessageType.Error : e.IsWarning ? MessageType.Warning : MessageType.Information).ToString(),
                Text = e.Message,
                Code = e.ErrorCode
            }).ToList();
        }

        public bool HasText(int pageNumber)
        {
            return HasFile(GetPage(pageNumber).TextFile);
        }

        public bool HasImage(int pageNumber)
        {
            return HasFile(GetPage(pageNumber).ImageFile);
        }

        public bool HasAnnotations(int pageNumber, out bool isXml)
        {
            isXml = true;
            return HasFile(GetPage(pageNumber).AnnotationFile);
        }

        private Page GetPage(int pageNumber)
        {
            return document.Pages[pageNumber - 1];
        }

        private static bool HasFile(string file)
        {
            return !string.IsNullOrEmpty(file) && File.Exists(file) && new FileInfo(file).Length > 0;
        }

        /// <summary>A page file; ArgumentException when the page has none (the storer skips missing word locations).</summary>
        private static Stream OpenPageFile(string file)
        {
            if (!HasFile(file))
            {
                throw new ArgumentException("The page has no such file.", nameof(file));
            }
            return File.OpenRead(file);
        }
    }
}
