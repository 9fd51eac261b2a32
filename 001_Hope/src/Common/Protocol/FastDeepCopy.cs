/*
 * Copies the writable properties of one class instance onto another, using a delegate built from
 * an expression tree the first time FastDeepCopy<T> is touched. Nested class properties and List<>
 * properties are handled by calling CopyObject or CopyList on FastDeepCopy of the property's own
 * type. Each nested type therefore builds and caches its own delegate in turn. CopyList merges
 * lists in one of two ways: it clears the target, or, for IListItem elements, it matches entries
 * with IsSame and copies into the match.
 */
using Hope.Common.Model;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Reflection;
using MongoDB.Bson;

namespace Hope.Common.Protocol
{
    //快速深拷貝
    public static class FastDeepCopy<T>
    {
        /// <summary>
        /// Built once per closed T by the static initializer. It stays null when T is a value type
        /// or string, so CopyObject must only be used with other class types.
        /// </summary>
        private static readonly Func<T, T, T> copyFunc = GetDeepCopyFunc();
        //Func<T(TIn), T(TOut), T>
        private static Func<T, T, T> GetDeepCopyFunc()
        {
            //屬性的表達式
            //object x (TIn)
            var ExTIn = Expression.Parameter(typeof(T), "x");
            //object y (TOut)
            var ExTOut = Expression.Parameter(typeof(T), "y");
            //屬性的list
            var list = new List<Expression>();
            //copyObj必須為已實例化的類型
            if(typeof(T).IsClass == false||typeof(T) == typeof(string))
            {
                return null;
            }
            #region copyObj
            //取得所有的屬性
            foreach (var item in typeof(T).GetProperties())
            {
                //如果此屬性不能寫入就跳過
                if (item.CanWrite == false) continue;
                // Copies every writable property, attribute or not; primitives, strings, enums,
                // ObjectId, other value types, arrays and generic types other than List<> are
                // assigned, anything else is copied recursively.
                var ipt = typeof(T).GetProperty(item.Name);
                //表達式取得TIn的屬性
                var propOfTIn = Expression.Property(ExTIn, ipt);
                //表達式取得TOut的屬性
                var propOfTOut = Expression.Property(ExTOut, ipt);
                //如果屬性的型態是基本型態或是列舉型態
                if (item.PropertyType.IsPrimitive == true || item.PropertyType.Equals(typeof(string)) == true
                    || item.PropertyType.IsEnum == true || item.PropertyType == typeof(ObjectId) == true
                    || item.PropertyType.IsValueType == true || item.PropertyType.IsArray == true)
                {
                    //Tout.set(attr) = TIn.set(attr)
                    var assignTInTOut = Expression.Assign(propOfTOut, propOfTIn);
                    //加到表達式運算list
                    list.Add(assignTInTOut);
                }
                else
                {
                    //判斷物件的實例是否存在
                    //if(obj == null)
                    var propOfTInIsExistExpr = Expression.Block(Expression.IfThen(Expression.Equal(propOfTIn, Expression.Constant(null)), Expression.Assign(propOfTIn, Expression.New(item.PropertyType))));
                    //if(obj == null)
                    var propOfTOutIsExistExpr = Expression.Block(Expression.IfThen(Expression.Equal(propOfTOut, Expression.Constant(null)), Expression.Assign(propOfTOut, Expression.New(item.PropertyType))));
                    //如果物件是Generic Type，ex List<>
                    if (item.PropertyType.IsGenericType == true)
                    {
                        //比較<>前面的Type
                        if (item.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            // Printed once per List<> property while the delegate is being built,
                            // not on each copy.
                            Console.WriteLine("copy list property " + item.Name + ",type is " + item.PropertyType);
                            //取得FastDeepCopy<泛型實例>
                            var inGenericType = typeof(FastDeepCopy<>).MakeGenericType(item.PropertyType.GetGenericArguments()[0]);
                            //取得泛型CopyList方法，並且填入參數
                            //inGenericType(TIn).CopyList(TIn.PropertyList).CopyList(TOut.PropertyList);
                            var expCallList = Expression.Call(inGenericType.GetMethod("CopyList", new System.Type[] { item.PropertyType, item.PropertyType }), propOfTIn, propOfTOut);
                            // Both null checks run before CopyList, so neither list passed to it
                            // is null. The first check writes a new list into the source object's
                            // property when that property is null.
                            var blockExpr = Expression.Block(propOfTInIsExistExpr, propOfTOutIsExistExpr, expCallList);
                            list.Add(blockExpr);
                        }
                        else
                        {
                            // Generic types other than List<>, such as dictionaries, are assigned
                            // by reference, so source and target then share the same instance.
                            list.Add(Expression.Assign(propOfTOut, propOfTIn));
                        }
                    }
                    else
                    {
                        //取得FastDeepCopy<泛型實例>
                        var inGenericType = typeof(FastDeepCopy<>).MakeGenericType(item.PropertyType);
                        //取得泛型CopyObject方法，並填入參數
                        //inGenericType(TIn).CopyObject(TIn.Property).CopyObject(TOut.Property);
                        var expCallObj = Expression.Call(inGenericType.GetMethod("CopyObject", new System.Type[] { item.PropertyType, item.PropertyType }), propOfTIn, propOfTOut);
                        //Psrent Type (TIn).(PropertyType)subproperty = subproperty MemberInit parameter.copy();
                        var blockExpr = Expression.Block(propOfTInIsExistExpr, propOfTOutIsExistExpr, expCallObj);
                        // Nested objects are filled in place: the target's existing instance is
                        // kept and its properties are overwritten. A new one is created with the
                        // parameterless constructor only when the target's property is null.
                        list.Add(blockExpr);
                    }
                }
            }
            #endregion
            // The label carries y as the block's value, so the compiled lambda returns the same
            // instance it was given as its second argument.
            var exLbOut = Expression.Label(typeof(T));
            list.Add(Expression.Return(exLbOut, ExTOut));
            list.Add(Expression.Label(exLbOut, ExTOut));

            var body = Expression.Block(list);
            var exLambda = Expression.Lambda<Func<T, T, T>>(body, ExTIn, ExTOut);
            return exLambda.Compile();
        }
        //只copy屬性
        public static T CopyObject(T tIn,T tOut)
        {
            // Fills tOut in place and returns it. tIn is left as it was, except that its null
            // nested properties receive new instances.
            return copyFunc(tIn, tOut);
        }
        public static void CopyList(List<T> from, List<T> target)
        {
            // For IListItem elements the target is merged rather than rebuilt, so entries of
            // target with no match in from stay in place.
            var isWLstItm = typeof(IListItem).IsAssignableFrom(typeof(T));
            if (!isWLstItm)
            {
                target.Clear();
            }
            // Example: from [a, b] and target [c], where a.IsSame(c) is true and b matches
            // nothing. c receives a's properties and b is appended, giving target [c, b].
            for (int i = 0; i < from.Count; i++)
            {
                if (isWLstItm)
                {
                    bool sameFound = false;
                    // Only the first target entry for which IsSame is true receives the copy. The
                    // search is linear, so merging n items into m entries costs up to n×m IsSame
                    // calls.
                    foreach (var itemTarget in target)
                    {
                        if (((IListItem)from[i]).IsSame(itemTarget))
                        {
                            CopyObject(from[i], itemTarget);
                            sameFound = true;
                            break;
                        }
                    }
                    if (!sameFound)
                    {
                        // Unmatched items here, and every item in the branch below, are added by
                        // reference, so both lists then hold the same objects.
                        target.Add(from[i]);
                    }
                }
                else
                {
                    target.Add(from[i]);
                }
            }
        }
    }
}
