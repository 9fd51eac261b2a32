/*
 * Holds shared inventory registries and builds, at runtime, a compiled function that copies values
 * from a byte-keyed network dictionary into a prop entity's properties. GetPopulateFunc scans a
 * type's public properties, emits one HopeProtocol conversion call per attributed property and
 * compiles the block, so the reflection happens when the function is built, not each time it runs.
 * ConvertList refills an observable list from one dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Hope.Common.Meta;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;

 namespace Components.Inventory.Scripts
{
    public static class PropFactory
    {
        public struct ComponentConfig
        {
            public Func<Dictionary<byte, object>, PropEntity, PropEntity> PopulateFunc;
            public Func<ObjectId, int, bool, PropEntity> newFunc;
        }

        /// <summary>
        /// Configurations keyed by an int; the code here only declares the map.
        /// </summary>
        public static Dictionary<int, ComponentConfig> _Dic = new Dictionary<int, ComponentConfig>();

        public static Func<Dictionary<byte, object>, PropEntity, PropEntity> GetPopulateFunc(Type type)
        {
            var DicParam = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
            var tParam = Expression.Parameter(typeof(PropEntity), "t");
            // TypeAs yields null instead of throwing when the entity is not of the given type.
            var expConvert = Expression.TypeAs(tParam, type);

            var bodyExpressions = new List<Expression>();

            foreach (var mi in type.GetProperties())
            {
                if (!mi.CanWrite) continue;
                var attr = (NetworkDataMemberAttribute)mi.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
                if (attr == null) continue;
                // Types implementing IList go to ConvertList, with their first generic argument as
                // the element type; ObservableList<int> gives ConvertList<int>, for example. All
                // other types go to ConvertSingle of the property type.
                if (mi.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(System.Collections.IList)) != null)
                {
                    var method = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertList")
                        .MakeGenericMethod(mi.PropertyType.GetGenericArguments()[0]);
                    bodyExpressions.Add(Expression.Call(method, DicParam, Expression.Constant(attr.Code, typeof(byte)), Expression.Property(expConvert, mi)));
                }
                else
                {
                    var method = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertSingle")
                        ?.MakeGenericMethod(mi.PropertyType);
                    bodyExpressions.Add(Expression.Call(method, DicParam, Expression.Constant(attr.Code, typeof(byte)),
                        Expression.Property(expConvert, mi.Name)));
                }
            }

            // The cast entity is the block's last expression, so it becomes the function's return
            // value.
            bodyExpressions.Add(expConvert);
            var lambda = Expression.Lambda<Func<Dictionary<byte, object>, PropEntity, PropEntity>>(
                Expression.Block(bodyExpressions), DicParam, tParam);
            return lambda.Compile();
        }

        public static void ConvertList<T>(Dictionary<byte, object> dic, byte code, ref Peppermint.DataBinding.ObservableList<T> prop)
        {
            if (dic.TryGetValue(code, out var rv))
            {
                // An absent key or a null value leaves the list untouched; otherwise the list is
                // reused and cleared, or created when null.
                if(rv == null) return;
				if(prop == null) prop = new Peppermint.DataBinding.ObservableList<T>();
                else prop.Clear();
                prop.AddRange(((System.Collections.IList)rv).Cast<T>());
            }
        }

        public static Dictionary<string, PropViewModel> ViewModelDictionary = new Dictionary<string, PropViewModel>();
    }
}
