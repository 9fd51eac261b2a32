/*
 * Turns an event code and its parameter dictionary into a ResponseComponent. On the first request
 * for a code, it finds the type in Components.Responses named after the OperationCode enum name.
 * It then compiles a factory that creates that type, sets Parameters and calls
 * HopeProtocol.ConvertSingle for each writable property marked with NetworkDataMemberAttribute.
 * The compiled factory is cached in _Dic, so later requests for the same code skip reflection.
 * When no type is found, the method returns false and caches nothing, so the lookup repeats on the
 * next call.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Components.Responses;
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Hope.Components.Responses
{
    public static class ResponseFactory
    {
        /// <summary>
        /// Keyed by event code; the string argument is the code's decimal text, and the generated
        /// factories do not use it.
        /// </summary>
        public static Dictionary<byte, Func<string,Dictionary<byte, object>, ResponseComponent>> _Dic = new Dictionary<byte, Func<string,Dictionary<byte, object>, ResponseComponent>>();

        public static bool TryGetResponse(byte eventCode, Dictionary<byte, object> parms,out ResponseComponent component)
        {
            component = null;
            if (_Dic.TryGetValue(eventCode, out var func))
            {
                component = func.Invoke(eventCode.ToString(),parms);
                return true;
            }
            // A code with no OperationCode name becomes its number as text, so the type lookup
            // finds nothing.
            string typename = ((OperationCode)eventCode).ToString();
            var type = Type.GetType($"Components.Responses.{typename}, {typeof(ResponseComponent).Assembly.GetName().Name}");
            if (type == null)
            {
                return false;
            }
            ParameterExpression xExpr = Expression.Parameter(type, "x");
            ParameterExpression codeExpr = Expression.Parameter(typeof(string), "code");
            ParameterExpression dataExpr = Expression.Parameter(typeof(Dictionary<byte, object>), "data");

            var list = new List<Expression>();

            foreach (var k in type.GetProperties())
            {
                if (k.CanWrite == false) continue;
                var x = k.GetCustomAttribute<NetworkDataMemberAttribute>();
                if (x == null) continue;
                // Properties whose type implements IList get no conversion call and keep their
                // default value.
                if (k.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(IList)) == null)
                {
                    // Takes the first public method named ConvertSingle and calls it with the
                    // dictionary, the attribute's Code and the property of the new instance.
                    var mi = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertSingle").MakeGenericMethod(k.PropertyType);
                    list.Add(Expression.Call(mi, dataExpr, Expression.Constant(x.Code, typeof(byte)), Expression.Property(xExpr, k.Name)));
                }
            }

            // Made with its parameterless constructor and handed the parameter dictionary.
            var newResponse = Expression.MemberInit(Expression.New(type), Expression.Bind(typeof(ResponseComponent).GetField("Parameters"), dataExpr));
            var returnTarget = Expression.Label(type);

            // Expression.Block rejects an empty list, so an empty expression stands in when no
            // property qualifies.
            if (list.Count == 0) list.Add(Expression.Empty());
            BlockExpression block = Expression.Block(list);


            var lambda = Expression.Lambda<Func<string, Dictionary<byte, object>, ResponseComponent>>(Expression.TypeAs(
                Expression.Block(
                    new ParameterExpression[]
                    {
                        xExpr,
                    }, 
                    Expression.Assign(xExpr, newResponse),
                    block,
                    Expression.Return(returnTarget,xExpr),
                    Expression.Label(returnTarget,xExpr)
                ),
                typeof(ResponseComponent)), codeExpr, dataExpr);
            _Dic.Add(eventCode, lambda.Compile());

            component = _Dic[eventCode].Invoke(eventCode.ToString(),parms);
            return true;
        }


        public static void Test1(object obj)
        {

        }
        public static void Test2()
        {
            Test1(ObjectId.Empty);
        }
    }

    /// <summary>
    /// The factory sets only Parameters; Code, ReturnCode and DebugMessage are not set by it.
    /// </summary>
    public abstract class ResponseComponent
    {
        protected OperationCode Code;
        public Dictionary<byte, object> Parameters;
        public ReturnCode ReturnCode;
        public string DebugMessage;

        public abstract void Invoke();
    }
}
