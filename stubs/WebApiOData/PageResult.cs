// Stand-in for System.Web.Http.OData.PageResult<T> (Microsoft.AspNet.WebApi.OData): one page of a collection
// as the server sends it, {"Items":[…],"NextPageLink":…,"Count":…}; HttpConnector reads only its Items.
namespace System.Web.Http.OData
{
    using System.Collections.Generic;

    public class PageResult<T>
    {
        public PageResult(IEnumerable<T> items)
        {
            Items = items;
        }

        public IEnumerable<T> Items { get; private set; }
    }
}
