/*
 * Turns an event code byte and its parameter dictionary into an instance of an EventComponent
 * subclass. The first time a code is seen, the code's EventCode enum name picks a class in
 * Components.Events. An expression tree is then compiled that creates the instance, sets its
 * EventCode and Parameters fields, and fills each writable property marked with
 * NetworkDataMemberAttribute through HopeProtocol.ConvertSingle or ConvertList. The compiled
 * delegate is cached in _Dic by code, so later events with that code skip reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Components.Events;
using System;
using System.Linq.Expressions;
using System.Reflection;
using Hope.Common.Code;
using Hope.Common.Protocol;

namespace Components.Events {
    public static class EventFactory {
        public static bool TryGetEvent(byte eventCode, Dictionary<byte, object> parms, out EventComponent eventBase) {
            eventBase = null;
            Func<byte, Dictionary<byte, object>, EventComponent> func;//调用本地初始化的委托方法，获取的是object实例
            if (_Dic.TryGetValue(eventCode, out func)) {
                eventBase = func(eventCode, parms);
                return true;
            }
            // The enum name must match a class name in Components.Events, ignoring case, in the
            // assembly that holds EventComponent; a byte with no named enum member becomes its
            // digits as text, which matches no class.
            string className = ((EventCode)eventCode).ToString();
            //get type from Name
            Type readType = Type.GetType("Components.Events." + className + ", " + typeof(EventComponent).Assembly.GetName().Name, false, true);
            // A missing class returns false without caching anything, so every later event with
            // this code repeats the lookup.
            if (readType == null)
                return false;
            ParameterExpression pex = Expression.Parameter(readType, "x");
            ParameterExpression peCode = Expression.Parameter(typeof(byte), "code");
            ParameterExpression peData = Expression.Parameter(typeof(Dictionary<byte, object>), "data");
            List<Expression> exps = new List<Expression>();
            foreach (var propertyInfo in readType.GetProperties())
            {
                if (propertyInfo.CanWrite)
                {
                    NetworkDataMemberAttribute memberAttr = (NetworkDataMemberAttribute) propertyInfo.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
                    if (memberAttr != null) {
                        byte code = memberAttr.Code;
                        // A property type implementing IList takes the list path; Dictionary<byte,
                        // object> properties do not implement IList, so they go through
                        // ConvertSingle.
                        if (propertyInfo.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(System.Collections.IList))!=null) {
                            //is a list.
                            MethodInfo convertListMethod = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertList");
                            convertListMethod = convertListMethod.MakeGenericMethod(propertyInfo.PropertyType.GetGenericArguments()[0]);

                            // A null list property is first given a new instance from its type's
                            // parameterless constructor, so ConvertList never gets null; an
                            // already initialised property, such as
                            // ShowPropActionListEvent.ActionList, keeps its object.
                            BlockExpression listBlock = Expression.Block(Expression.IfThen(Expression.Equal(Expression.Property(pex, propertyInfo.Name), Expression.Constant(null)),
                                Expression.Assign(Expression.Property(pex, propertyInfo.Name), Expression.New(propertyInfo.PropertyType))));
                            exps.Add(listBlock);
                            exps.Add(Expression.Call(convertListMethod, peData, Expression.Constant(code, typeof(byte)), Expression.Property(pex, propertyInfo.Name)));
                        } else {
                            MethodInfo convertFunc = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertSingle");
                            convertFunc = convertFunc.MakeGenericMethod(propertyInfo.PropertyType);
                            exps.Add(Expression.Call(convertFunc, peData, Expression.Constant(code, typeof(byte)),
                                Expression.Property(pex, propertyInfo.Name)));
                        }
                    }
                }
            }

            // The class is made with its parameterless constructor and handed the event code and
            // the parameter dictionary.
            MemberInitExpression newEvent = Expression.MemberInit(Expression.New(readType),
                Expression.Bind(typeof(EventComponent).GetField("EventCode", BindingFlags.NonPublic | BindingFlags.Instance), Expression.Convert(peCode, typeof(EventCode))),
                Expression.Bind(typeof(EventComponent).GetField("Parameters"), peData));
            LabelTarget target = Expression.Label(readType);
            // Expression.Block rejects an empty expression list, so an event with no marked
            // properties, such as ReliableEvent, gets a no-op body.
            if (exps.Count == 0) exps.Add(Expression.Empty());
            BlockExpression block = Expression.Block(exps);
            // The block assigns the initialised instance to pex, runs the converter calls, returns
            // pex and casts it to EventComponent; EventCode and Parameters are looked up by
            // string, so renaming those fields breaks this build.
            var lambda = Expression.Lambda<Func<byte,Dictionary<byte, object>, EventComponent>>(Expression.TypeAs(Expression.Block(new[] {pex},Expression.Assign(pex, newEvent),block,Expression.Return(target, pex),Expression.Label(target, pex)), typeof(EventComponent)),peCode,peData);
            _Dic.Add(eventCode, lambda.Compile());
            eventBase = _Dic[eventCode](eventCode,parms);

            return true;
        }
        public static Dictionary<byte, Func<byte, Dictionary<byte, object>, EventComponent>> _Dic =
            new Dictionary<byte, Func<byte, Dictionary<byte, object>, EventComponent>>();
    }
}
