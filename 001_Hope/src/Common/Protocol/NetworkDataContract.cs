/*
 * Converts objects to and from Dictionary<byte, object>, keyed by the Code of each property's
 * NetworkDataMember attribute. The delegates are compiled from expression trees for the runtime
 * type of the instance passed in. As a result, a T that is a base class handles each derived type
 * with its own pair of delegates, cached per type in two static dictionaries. Serialize builds a
 * new dictionary from the object, while Deserialize writes dictionary entries back into an
 * existing instance. There is no debug numbering here: properties without the attribute are never
 * included.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Hope.Common.Protocol
{
    //以dictionnary<byte ,object>為可交換訊息格式
    public static class NetworkDataContract<T> where T : class
    {
        //序列化快取字典
        private static readonly Dictionary<Type, Func<T, Dictionary<byte, object>>> ChildSerializeDic;
        /// <summary>
        /// Both caches belong to one closed T. NetworkDataContract&lt;Base&gt; and
        /// NetworkDataContract&lt;Derived&gt; therefore keep separate entries, even for the same
        /// runtime type.
        /// </summary>
        private static readonly Dictionary<Type, Func<Dictionary<byte, object>, T, T>> ChildDeserializeDic;
        
        static NetworkDataContract()
        {
            ChildSerializeDic = new Dictionary<Type, Func<T, Dictionary<byte, object>>>();
            ChildDeserializeDic = new Dictionary<Type, Func<Dictionary<byte, object>, T, T>>();
        }
        
        /// <summary>
        /// 依型別回傳序列化方法
        /// </summary>
        public static Func<T, Dictionary<byte, object>> GetSerializeFunc(Type childType)
        {
            //快取機制，Create之前先找找Dic有沒有，有的話就不用重新Create了
            //如果沒有的話就建立一個新的，並且加到Dic最後回傳
            Func<T, Dictionary<byte, object>> func;
            // A cache hit returns the compiled delegate at once. On a miss the delegate is built
            // and stored below.
            if (ChildSerializeDic.TryGetValue(childType, out func))
                return func;
            //父類別的Type
            var ParantType = typeof(T);
            //輸入格式，Expression.Parameter 參數表達式
            // Dictionary<byte, object>
            var exDic = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
            //T(T parent)
            var exParantT = Expression.Parameter(ParantType, "t");
            //(child)t 
            var exChildT = Expression.TypeAs(exParantT, childType);
            //運算表達式集合
            var list = new List<Expression>();
            //Assign(Expression.left, Expression.right)
            //Expression.New(Type) 建構式
            //assign: dic = new Dictionary<byte, object>()
            list.Add(Expression.Assign(exDic, Expression.New(typeof(Dictionary<byte, object>))));
            //取得Dictionary<byte, object>的方法
            var methodInfo = typeof(Dictionary<byte, object>).GetMethod("Add",
                BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(byte), typeof(object) },
                new ParameterModifier[] { });
            //取得child type property properties
            var properties = childType.GetProperties();
            // childType.GetProperties includes inherited public properties, so members declared on
            // T are written too when they carry the attribute.
            foreach (var item in properties)
            {
                //排除不能寫入的property
                if (!item.CanWrite)
                    continue;
                //取得此ppt的DMAttr
                var attr = item.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                //排除被ignore的ppt
                if (attr == null || attr.Ignore)
                    continue;
                //propertyCode
                var propertyCode = Expression.Constant(attr.Code, typeof(byte));
                //property
                var propertyOfT = Expression.Property(exChildT, item);
                //convert propertyOfT to object
                var valueItem1 = Expression.Convert(propertyOfT, typeof(object));
                //add propertyCode dic[propertyCode] = propertyOfT
                list.Add(Expression.Call(exDic, methodInfo, propertyCode, valueItem1));
            }
            //return Dictionary<byte, object>
            list.Add(exDic);
            //建立程式區段Expression.Block
            var body1 = Expression.Block(new[] { exDic }, list);
            // Only t is a lambda parameter; dic is a block variable, created fresh on each call
            // and returned as the block's last expression. Entries are added with Add, so two
            // properties sharing a Code, say both 3, make every call for that type throw
            // ArgumentException.
            var exLambda1 = Expression.Lambda<Func<T, Dictionary<byte, object>>>(body1, exParantT);
            func = exLambda1.Compile();
            ChildSerializeDic.Add(childType, func);
            return func;
        }

        /// <summary>
        /// 依型別回傳反序列化方法
        /// </summary>
        /// <param name="childType"></param>
        /// <returns></returns>
        private static Func<Dictionary<byte, object>, T, T> GetDeserializeFunc(Type childType)
        {
            //如果Dict裡面有就直接回傳，不用Create
            Func<Dictionary<byte, object>, T, T> func;
            // Same cache pattern as GetSerializeFunc, backed by its own dictionary.
            if (ChildDeserializeDic.TryGetValue(childType, out func))
                return func;
            //parant type
            var ParantType = typeof(T);
            //對照到Serialize的參數表達式 Dictionary<byte, object>
            var exDic = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
            //parant type T(T parent)
            var exParantT = Expression.Parameter(ParantType, "t");
            //child (dynamic)t 這裡是typeas
            var exChildT = Expression.TypeAs(exParantT, childType);
            //運算表達式集合
            var list = new List<Expression>();
            //取得child type property properties
            var properties = childType.GetProperties();
            // List properties are read back from a list or array entry, element by element, into a
            // freshly created list of the property's own type.
            foreach (var item in properties)
            {
                //排除不能寫入的property
                if (!item.CanWrite)
                    continue;
                //取得此ppt的DMAttr
                var attr = item.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                //排除被ignore的ppt
                if (attr == null || attr.Ignore)
                    continue;
                //檢查property type是否是List<>
                var isList = item.PropertyType.IsGenericType && item.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(IList)) != null;
                //如果是
                if (isList)
                {
                    # region 如果是List,把PptTypeㄑList類型改成ㄑ
                    //取出List<>的類別
                    var listType = item.PropertyType.GetGenericArguments()[0];
                    //初始化ppt assign(ExBase.ppt,new List<type>())
                    var assignptt = Expression.Assign(Expression.Property(exChildT, item.Name), Expression.New(item.PropertyType));
                    //取出這個property的值 dic[attr.Code] Type:dynamic
                    var listValue = Expression.Call(typeof(Enumerable), nameof(Enumerable.Cast), new[] { typeof(object) },
                        Expression.Convert(Expression.Property(exDic, "Item", Expression.Constant(attr.Code, typeof(byte))), typeof(IEnumerable)));
                    //lable block
                    var loopVar = Expression.Parameter(typeof(object),"loopVar");
                    //取出child type propertythis._____.list.Add(();
                    var addToList = Expression.Call(Expression.Property(exChildT, item.Name), "Add",null,  Expression.Convert(loopVar,listType));
                    //expression foreach(ptt setvalue in dic[attr.code])
                    //listValue.ForEach((ptt) = > loopVar).addToList;
                    var forEachExpression = HopeProtocol.ForEach(listValue, loopVar, addToList);
                    var dicContainsKeyMethodInfo = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                    // Without the key, the list property is left exactly as it was on the passed
                    // instance, not cleared. Each element must cast to the element type, otherwise
                    // the call throws InvalidCastException.
                    var conditionExpression = Expression.Call(exDic, dicContainsKeyMethodInfo, Expression.Constant(attr.Code, typeof(byte)));
                    //if ( dic.ContainsKey(attr.code) )
                    //{this._____(pptType).list = new List<type>();
                    //foreach(ptt setvalue in dic[attr.code]) {
                    //      this._____(pptType).list.Add(ptt);}}
                    list.Add(Expression.IfThen(conditionExpression, Expression.Block(assignptt, forEachExpression)));
                    #endregion
                }
                else
                {
                    //expression map dic value to property
                    //取出child ppt
                    var exChildIPtrOfT = Expression.Property(exChildT, item.Name);
                    //convert dic[attr.Code] to property type
                    var value = Expression.Convert(Expression.Property(exDic, "Item", Expression.Constant(attr.Code, typeof(byte))), item.PropertyType);
                    //DIC CONTAINS KEY(attr.code)
                    var methodInfoContainsKey = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                    // Missing keys leave the property untouched. A present value is unboxed or
                    // cast to the exact property type, so a byte property given a boxed int throws
                    // InvalidCastException.
                    var valueItem1 = Expression.Call(exDic, methodInfoContainsKey, Expression.Constant(attr.Code, typeof(byte)));
                    //{t._.CHILD ppt=(dic[attr.Code] TO Ppt Type)}
                    list.Add(Expression.IfThen(valueItem1, Expression.Block(Expression.Assign(exChildIPtrOfT, value))));
                }
            }
            //rturn dynamic(T parent)
            list.Add(exParantT);
            // The block's value is its last expression: the same t that came in, now carrying the
            // dictionary's values.
            var body1 = Expression.Block(list);
            //建構FUNC
            var exLambda1 = Expression.Lambda<Func<Dictionary<byte, object>, T, T>>(body1, new[] { exDic, exParantT });
            func = exLambda1.Compile();
            ChildDeserializeDic.Add(childType, func);
            return func;
        }

        /// <summary>
        /// 序列化方法
        /// </summary>
        public static Dictionary<byte, object> Serialize(T t)
        {
            // The delegate is looked up by t's runtime type, so a null t throws
            // NullReferenceException here.
            var func = GetSerializeFunc(t.GetType());
            return func(t);
        }

        /// <summary>
        /// 反序列化小方法
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static T Deserialize(Dictionary<byte, object> dic, T t)
        {
            // The given instance is filled in place and returned. Properties whose codes are
            // absent from dic keep their current values.
            var func = GetDeserializeFunc(t.GetType());
            return func(dic, t);
        }
    }

}
