// Stands in for the repository SDK's page (Obnevio.RepositoryAccess.PageInfo): its image, text and word-location
// parts are files of the store, its annotations records of the document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class PageInfo
    {
        private static readonly JsonSerializerSettings AnnotationSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };

        private readonly Session session;
        private readonly EntryRecord entry;
        private readonly PageRecord page;

        internal PageInfo(Session session, EntryRecord entry, PageRecord page)
        {
            this.session = session;
            this.entry = entry;
            this.page = page;
        }

        public int EntryId => entry.Id;

        public int PageId => page.PageId;

        public int PageNumber => entry.Pages.IndexOf(page) + 1;

        public ISession Session => session;

        private RepositoryStore Store => session.Require();

        public void Save()
        {
            Store.Commit();
        }

        public bool HasPagePart(PagePart part)
        {
            return File.Exists(Store.PagePartPath(PageId, part.ToString()));
        }

        public void ClearPagePart(PagePart part)
        {
            string path = Store.PagePartPath(PageId, part.ToString());
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public Stream WritePagePart(PagePart part, int length)
        {
            return new FileStream(Store.PagePartPath(PageId, part.ToString()), FileMode.Create, FileAccess.Write);
        }

        public TextWriter WriteTextPagePart()
        {
            return new StreamWriter(WritePagePart(PagePart.Text, 0), new UTF8Encoding(false));
        }

        public string ReadTextPagePart()
        {
            return HasPagePart(PagePart.Text) ? File.ReadAllText(Store.PagePartPath(PageId, PagePart.Text.ToString()), Encoding.UTF8) : string.Empty;
        }

        /// <summary>The page text split into words.</summary>
        public IList<string> ReadTextPagePartAsWords()
        {
            return ReadTextPagePart().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public byte[] ReadLocationsPagePart()
        {
            return HasPagePart(PagePart.Locations) ? File.ReadAllBytes(Store.PagePartPath(PageId, PagePart.Locations.ToString())) : new byte[0];
        }

        public List<AnnotationBase> GetAnnotations()
        {
            return page.Annotations.Select(a =>
            {
                var annotation = JsonConvert.DeserializeObject<AnnotationBase>(a, AnnotationSettings);
                annotation.Session = session;
                annotation.PageNumber = PageNumber;
                return annotation;
            }).ToList();
        }

        /// <summary>Adds an annotation, giving it its item id, owner and times; an annotation that already has an
        /// item id on this page replaces the stored one.</summary>
        public void AddAnnotation(AnnotationBase annotation)
        {
            DateTime now = DateTime.UtcNow;
            if (annotation.ItemId == 0)
            {
                annotation.ItemId = entry.NextItemId++;
                annotation.CreatedUtc = now;
                annotation.Creator = new AccountReference(session.UserName);
            }
            else
            {
                DeleteAnnotation(annotation.ItemId);
            }
            annotation.EntryId = entry.Id;
            annotation.PageNumber = PageNumber;
            annotation.LastModifiedUtc = now;
            annotation.Version++;
            annotation.Session = session;
            page.Annotations.Add(JsonConvert.SerializeObject(annotation, AnnotationSettings));
        }

        /// <summary>Writes an annotation's changed values over its stored record, on whichever page holds it.</summary>
        internal static void Replace(EntryRecord entry, AnnotationBase annotation)
        {
            foreach (PageRecord page in entry.Pages)
            {
                int index = page.Annotations.FindIndex(a => JsonConvert.DeserializeObject<AnnotationBase>(a, AnnotationSettings).ItemId == annotation.ItemId);
                if (index >= 0)
                {
                    page.Annotations[index] = JsonConvert.SerializeObject(annotation, AnnotationSettings);
                }
            }
        }

        public void DeleteAnnotation(int itemId)
        {
            page.Annotations.RemoveAll(a => JsonConvert.DeserializeObject<AnnotationBase>(a, AnnotationSettings).ItemId == itemId);
        }
    }
}
