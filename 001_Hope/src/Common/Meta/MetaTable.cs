/*
 * Keeps one static list of loaded rows per row type. Insert appends without a duplicate check, so
 * replace-by-Id logic is left to each row class.
 */
using Hope.Common.Meta.Model;

using System;
using System.Collections.Generic;

namespace Hope.Common.Meta
{
    public static class MetaTable<T> where T : IExcelRow, new()
    {
        public static readonly List<T> ItemList = new List<T>();

        public static void Insert(T item)
        {
            ItemList.Add(item);
        }

    }



    public class MetaKeyAttribute : Attribute
    {


    }

}
