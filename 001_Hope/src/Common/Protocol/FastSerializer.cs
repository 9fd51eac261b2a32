/*
 * Turns an instance of a class type into bytes and back through two delegates compiled from
 * expression trees when FastSerializer<T> is first used. Each included property is given a
 * one-byte key. Serialization hands each property value and its key to the matching
 * HopeProtocol.Serialize or SerializeListCustom method, which write into one MemoryStream.
 * Deserialization first passes the bytes and a new Dictionary<byte, object> to
 * HopeProtocol.Deserialize, then copies each key's value into the matching property of a new T.
 * Both builders pick properties and number keys the same way, which is what lets the two
 * directions agree.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

//Hope高速序列化
namespace Hope.Common.Protocol
{
    public static class FastSerializer<T>
    {
        /// <summary>
        /// Both delegates are built when the type is initialized. Any failure while building them
        /// surfaces as a TypeInitializationException on first use of FastSerializer&lt;T&gt;.
        /// </summary>
        private static readonly Func<T, MemoryStream> serializeFunc = GetSerializeFunc();
        private static readonly Func<byte[], T> deserializeFunc = GetDeserializeFunc();
        //GetSerializeFunction
        //T類別的array序列化的func
        //(object)T->(byte[])array
        private static Func<T, MemoryStream> GetSerializeFunc()
        {
            //表達式參數
            var exX = Expression.Parameter(typeof(T), "x");
            // ms is declared as a block variable below, not as a lambda parameter, so every call
            // creates its own stream.
            var ms = Expression.Parameter(typeof(MemoryStream), "ms");
            //序列化的expression list
            var list = new List<Expression>();
            // The counter advances for every writable property before the Ignore check, so ignored
            // properties still use up a number. Example: writable A, read-only B, ignored C and
            // writable D give A key 1 and D key 3. Being a byte, it wraps to 0 on the 256th
            // writable property.
            byte propertyCode = 0;
            //T型別必須為Class實例
            if(typeof(T).IsClass == false|| typeof(T) == typeof(string))
            {
                return null;
            }
            #region 取得所有屬性
            //取得所有屬性
            foreach (var item in typeof(T).GetProperties())
            {
                //如果屬性不能寫入，跳過不做事情
                if (item.CanWrite == false)
                    continue;
                //如果是debug模式，那麼排序給塞十進位數字給NetworkDataMember
                propertyCode++;
                // Without debug mode only properties carrying this attribute are written, keyed by
                // its Code. In debug mode every writable, non-ignored property is written and the
                // attribute's Code is not used.
                var ndmAttr = item.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                //如果NetworkDataMember attribute是ignore的話就不做
                if (ndmAttr != null && ndmAttr.Ignore == true)
                    continue;
                if(ndmAttr!=null || Debuger.debugMode)
                {
                    //取得這個改ppt的反射資訊
                    var ipt = typeof(T).GetProperty(item.Name);
                    //取得這個屬性的表達式
                    //且建立Expression ex(X).P 的表達式 x.P
                    var exP = Expression.Property(exX, ipt);
                    //宣告N型常數，byte型
                    var propertyKey = Expression.Constant(Debuger.debugMode ? propertyCode : ndmAttr.Code, typeof(byte)); //屬性的key 
                    //決定 reserve using size or not 的布林常數
                    var useEncodeSize = Expression.Constant(true, typeof(bool));
                    //如果屬性是列舉型態
                    if (item.PropertyType.IsEnum == true)
                    {
                        //取得方法資訊，HopeProtocol.Serialize(<T>Type)
                        var mtd = typeof(HopeProtocol).GetMethod("Serialize", new[] { typeof(byte), typeof(byte), typeof(MemoryStream), typeof(bool) });
                        //Expression 呼叫這個方法HopeProtocol.Serialize((byte)屬性列舉常數, 屬性key, memorystream, 是否resize)
                        list.Add(Expression.Call(mtd, Expression.Convert(exP, typeof(byte)), propertyKey, ms, useEncodeSize));
                    }
                    //如果屬性是List<>型態，且type是class類型
                    else if (item.PropertyType.IsGenericType == true && item.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                        && item.PropertyType.GetGenericArguments()[0].IsClass == true && item.PropertyType.GetGenericArguments()[0] != typeof(string))
                    {
                        //取得這個RuntimeType的型別
                        var type2 = item.PropertyType.GetGenericArguments()[0];
                        //取得generic 方法
                        var methodInfo = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "SerializeListCustom");
                        // The first public HopeProtocol method named SerializeListCustom is closed
                        // over the element type. Only List<> of classes other than string reach
                        // this branch; lists of other element types fall to the last branch.
                        methodInfo = methodInfo.MakeGenericMethod(type2);
                        //put expression to list
                        list.Add(Expression.Call(methodInfo, exP, propertyKey, ms, useEncodeSize));
                    }
                    //如果不是
                    else
                    {
                        //Serialize(<T>Type)
                        var methodIfo = typeof(HopeProtocol).GetMethod("Serialize", new[] { item.PropertyType, typeof(byte), typeof(MemoryStream), typeof(bool) });
                        // Every other property type needs a HopeProtocol.Serialize overload whose
                        // first parameter is exactly that type. If GetMethod finds none it returns
                        // null, and building the call fails during type initialization.
                        list.Add(Expression.Call(methodIfo, exP, propertyKey, ms, useEncodeSize));
                    }
                }
            }
            #endregion
            #region build expression tree block
            // The property writes run in the order GetProperties returned, between creating the
            // stream and returning it.
            var body2 = Expression.Block(list);
            var exLabel = Expression.Label(typeof(MemoryStream));
            //決定表達式的最後結果
            var body = Expression.Block(new ParameterExpression[] { ms }
                , Expression.Assign(ms, Expression.New(typeof(MemoryStream)))
                , body2
                , Expression.Return(exLabel, ms)
                , Expression.Label(exLabel, ms));
            #endregion

            #region compile code to delegete
            //Lambda Function + Primitive Type -> 編譯出所需要的method
            var lambda = Expression.Lambda<Func<T, MemoryStream>>(body, exX);
            return lambda.Compile();
            #endregion
        }
        #region GetDeserialize
        //GetDeserializeFunc
        private static Func<byte[], T> GetDeserializeFunc()
        {
            //表達式參數，(object)b  byte array
            var b = Expression.Parameter(typeof(byte[]), "b");
            //(object)t
            var x = Expression.Parameter(typeof(T), "x");
            //dic
            var dic = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
            //型別必須為Class類型
            if(typeof(T).IsClass == false || typeof(T) == typeof(string))
            {
                // As with serialization, no delegate exists for value types or string.
                return null;
            }
            //expresseion list
            var list = new List<Expression>();
            //取得所有屬性
            byte propertyCode = 0;
            //取得所有屬性
            foreach (var item in typeof(T).GetProperties())
            {
                //如果屬性不能寫入，跳過不做事情
                if (item.CanWrite == false)
                    continue;
                //if debug模式，那麼排序給塞十進位數字給NetworkDataMember
                propertyCode++;
                var ndm = item.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                //如果ndm是Ignore的話就不做
                if (ndm != null && ndm.Ignore == true)
                    continue;
                if(ndm!=null||Debuger.debugMode)
                {
                    // The same selection rules and counter as in GetSerializeFunc give each
                    // property the same key here. uCode is the positional counter in debug mode
                    // and the attribute's Code otherwise.
                    var uCode = Debuger.debugMode ? propertyCode : ndm.Code;
                    //取得PropertyType是不是屬於List<>類型
                    var isList = item.PropertyType.IsGenericType && item.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(System.Collections.IList)) != null;
                    //如果是<>類別
                    if (isList == true)
                    {
                        //取得attributeID的expression
                        //取得List<>的type
                        var listtype = item.PropertyType.GetGenericArguments()[0];
                        //initValue = valueExpression
                        //取得Assing表達式，將指派(new List<>())到類別屬性
                        var initValue = Expression.Assign(Expression.Property(x, item.Name), Expression.New(item.PropertyType));
                        //取得dic[attr.Code]的值，Expression -> dynamic
                        //object[] 陣列型別
                        var listValue = Expression.Convert(Expression.Property(dic, "Item", Expression.Constant(uCode, typeof(byte))), typeof(object[]));
                        //expression foreach (var ppt in dic[attr.Code])
                        //取得Label變數[loopVar -> object]
                        var loopVar = Expression.Parameter(typeof(object), "loopVar");
                        //取得X.Property.Add(loopValuse)表達式
                        //for each (var ppt in dic[attr.Code])
                        //x.Propertylist.Add(loopVar)
                        var expAdd = Expression.Call(Expression.Property(x, item.Name), "Add", null, Expression.Convert(loopVar, listtype));
                        //校驗dic是否有IList
                        var dicContainsKeyMethodInfo = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                        // Any generic type implementing IList takes the list path, including lists
                        // of primitives that the serializer writes through Serialize instead. The
                        // dictionary entry must be an object[], and each element is cast to the
                        // list's element type.
                        var conditionExpression = Expression.Call(dic, dicContainsKeyMethodInfo, Expression.Constant(uCode, typeof(byte)));
                        //Expression check dic 
                        //if (dic.ContainsKey(attr.Code))
                        //{
                        //this.ppt = new List<Type>; 
                        //foreach (object loopVar in = listValue)
                        //{
                        // x(TParent).Ppt.Add(loopVar(Casting))
                        // } }
                        list.Add(Expression.IfThen(conditionExpression, Expression.Block(initValue, HopeProtocol.ForEach(listValue, loopVar, expAdd))));
                    }
                    //如果不是
                    else
                    {
                        // Printed once per non-list property while the delegate is built.
                        Console.WriteLine($"========= {typeof(T)},{item.Name},{item.PropertyType}");
                        //取出X.Property
                        var exPptOfX = Expression.Property(x, item.Name);
                        //convert dic[attr.Code] to Ppt Type
                        var value = Expression.Convert(Expression.Property(dic, "Item", Expression.Constant(uCode, typeof(byte))), item.PropertyType);
                        var dicContainsKeyMethodInfo = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                        // A key absent from the dictionary leaves the property at whatever T's
                        // constructor set. A present value must unbox or cast to the exact
                        // property type; for example, a boxed int for a byte property throws
                        // InvalidCastException.
                        var valueItem1 = Expression.Call(dic, dicContainsKeyMethodInfo, Expression.Constant(uCode, typeof(byte)));
                        //check if dic Ppt exist then map it to PptType property
                        //expression Check dic code
                        //if(dic.ContainsKey(attr.Code))
                        //{
                        //t.Ppt= (pptType)dic[attr.code];
                        //}
                        list.Add(//如果值存在字典內
                                    Expression.IfThen(valueItem1,
                                                        //assign dic value to propertype
                                                        Expression.Block(Expression.Assign(exPptOfX, value))
                                                     )
                                );
                    }
                }
            }
            #region build expression tree block
            var body2 = Expression.Block(list);
            var exLabel = Expression.Label(typeof(T));
            // dic and x are block locals, so each call starts from a new dictionary and a new T.
            // This requires T to have a parameterless constructor.
            var body = Expression.Block(new[] { dic, x }
                , Expression.Assign(dic, Expression.New(typeof(Dictionary<byte, object>)))
                , Expression.Assign(x, Expression.New(typeof(T)))
                //copycode to dic[code] = value
                , Expression.Call(typeof(HopeProtocol).GetMethod("Deserialize", new[] { typeof(byte[]), typeof(Dictionary<byte, object>) }), b, dic)
                , body2
                , Expression.Return(exLabel, x)
                , Expression.Label(exLabel, x));
            #endregion

            #region compile code to delegete
            // Only b is a parameter of the compiled lambda; everything else lives inside the
            // block.
            var exLambda = Expression.Lambda<Func<byte[], T>>(body, b);
            return exLambda.Compile();
            #endregion
        }
        #endregion
        //序列化,object to byte[]
        public static byte[] Serialize(Object t)
        {
            // The argument is cast to T, so passing another type throws InvalidCastException. The
            // stream is then copied into a new byte array with ToArray.
            var mmoStrm = serializeFunc((T)t);
            return mmoStrm.ToArray();
        }
        //反序列化byte[] to Object
        public static object Deserialize(byte[] b)
        {
            // Returns a new T built from the bytes, typed as object.
            var obj = deserializeFunc(b);
            return obj;
        }
    }
}
