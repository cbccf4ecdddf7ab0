// Stands in for the maker's general library: Obnevio.ComponentModel.FieldSecurity, a user's rights on a field
// (applying a field on its own takes viewing and modifying it).
using System;

namespace Obnevio.ComponentModel
{
    [Flags]
    public enum FieldSecurity
    {
        None = 0,
        View = 1,
        Read = 1,
        Modify = 2,
        Delete = 4,
        ApplyIndependently = View | Modify
    }
}
