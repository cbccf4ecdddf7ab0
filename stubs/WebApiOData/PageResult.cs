// Stand-in for System.Web.Http.OData.PageResult<T> (Microsoft.AspNet.WebApi.OData): one page of a collection
// as the server sends it, {"Items":[…],"NextPageLink":…,"Count":…}.
namespace System.Web.Http.OData
{
    using System.Collections.Generic;

    public class PageResult<T>
    {
        public PageResult(IEnumerable<T> items, Uri nextPageLink, long? count)
        {
            Items = items;
            NextPageLink = nextPageLink;
            Count = count;
        }

        public IEnumerable<T> Items { get; private set; }

        public Uri NextPageLink { get; private set; }

        public long? Count { get; private set; }
    }
}
