// Stands in for the maker's general library: Obnevio.ComponentModel.IValued, an item carrying a value.
using System;

namespace Obnevio.ComponentModel
{
    public interface IValued
    {
        Type ExpectedValueType { get; }

        object Value { get; set; }
    }
}
