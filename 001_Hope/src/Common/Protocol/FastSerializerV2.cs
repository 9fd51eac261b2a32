/*
 * Builds and caches, once for each type T, compiled delegates that turn an object's public
 * properties into an array of byte arrays and rebuild an object from a byte array, using
 * HopeProtocol's Serialize*, Deserialize, ConvertList and ConvertSingle methods. Each delegate is
 * assembled as an expression tree by walking the properties. Each included property gets a
 * one-byte code: in debug mode, its 1-based position among all public properties; otherwise, the
 * Code from its NetworkDataMemberAttribute. Both builders walk properties the same way, so the
 * codes line up between the two directions.
 */
using Hope.Common;
using MongoDB.Bson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Hope.Common.Protocol
{
	public static class FastSerializerV2<T>
	{
		/// <summary>
		/// Both delegates are built in the static initializer, so Debuger.debugMode is read only
		/// once for each T; changing it later does not rebuild them.
		/// </summary>
		private static readonly Func<T, byte[][]> serializeFunc = GetSerializeFunc();

		private static readonly Func<byte[], T> deserializeFunc = GetDeserializeFunc();

		/// <summary>
		/// Returns null for value types, string and ObjectId, so callers must handle a missing
		/// delegate. The compiled lambda allocates one slot for each included property, starting as
		/// an empty array, and hands each slot to the matching HopeProtocol call with the property
		/// value, its code and true.
		/// </summary>
		private static Func<T, byte[][]> GetSerializeFunc()
		{
			ParameterExpression parameterExpression = Expression.Parameter(typeof(T), "x");
			ParameterExpression parameterExpression2 = Expression.Parameter(typeof(byte[][]), "ms");
			List<Expression> list = new List<Expression>();
			// Position counter used as the code in debug mode. It counts skipped properties too,
			// and as a byte it wraps after 255.
			byte b = 0;
			if (!typeof(T).IsClass || typeof(T) == typeof(string) || typeof(T) == typeof(ObjectId))
			{
				return null;
			}
			List<Expression> list2 = new List<Expression>();
			PropertyInfo[] properties = typeof(T).GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				b = (byte)(b + 1);
				NetworkDataMemberAttribute networkDataMemberAttribute = (NetworkDataMemberAttribute)propertyInfo.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
				// Without the attribute, a property is skipped unless in debug mode, where every
				// public property is included.
				if (networkDataMemberAttribute == null && !Debuger.debugMode)
				{
					continue;
				}
				// The slot is added before the type is checked, so a property of an unsupported
				// type still yields an empty entry in the result.
				list2.Add(Expression.Constant(new byte[0], typeof(byte[])));
				PropertyInfo property = typeof(T).GetProperty(propertyInfo.Name);
				MemberExpression arg = Expression.Property(parameterExpression, property);
				// When not in debug mode, networkDataMemberAttribute is non-null here because of
				// the check above.
				ConstantExpression code = Expression.Constant(Debuger.debugMode ? ((object)b) : ((object)networkDataMemberAttribute.Code), typeof(byte));
				ConstantExpression waiting = Expression.Constant(true, typeof(bool));
				if (propertyInfo.PropertyType.IsEnum)
				{
					// Methods are found by name with FirstOrDefault, so the first public overload
					// with that name is used. Enums are cast to byte, so values outside 0–255 are
					// truncated.
					MethodInfo method = typeof(HopeProtocol).GetMethods().FirstOrDefault((MethodInfo p) => p.Name == "SerializeByte");
					list.Add(Expression.Call(method, Expression.Convert(arg, typeof(byte)), code, Expression.ArrayAccess(parameterExpression2, Expression.Constant(list2.Count - 1, typeof(int))), waiting));
				}
				else if (propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyInfo.PropertyType.GetGenericArguments()[0].IsClass && propertyInfo.PropertyType.GetGenericArguments()[0] != typeof(string))
				{
					// For List<T> of a class type other than string, SerializeListCustom receives
					// the whole slot array rather than one slot.
					Type type = propertyInfo.PropertyType.GetGenericArguments()[0];
					MethodInfo methodInfo = typeof(HopeProtocol).GetMethods().FirstOrDefault((MethodInfo p) => p.Name == "SerializeListCustom");
					methodInfo = methodInfo.MakeGenericMethod(type);
					list.Add(Expression.Call(methodInfo, arg, code, parameterExpression2, waiting));
				}
				else
				{
					// Only the exact types listed here map to a method; any other type, such as a
					// nullable or an array, leaves funName empty.
					string funName = "";
					if (propertyInfo.PropertyType == typeof(int))
					{
						funName = "SerializeInt";
					}
					else if (propertyInfo.PropertyType == typeof(List<int>))
					{
						funName = "SerializeIntList";
					}
					else if (propertyInfo.PropertyType == typeof(byte))
					{
						funName = "SerializeByte";
					}
					else if (propertyInfo.PropertyType == typeof(List<byte>))
					{
						funName = "SerializeByteList";
					}
					else if (propertyInfo.PropertyType == typeof(short))
					{
						funName = "SerializeShort";
					}
					else if (propertyInfo.PropertyType == typeof(List<short>))
					{
						funName = "SerializeShortList";
					}
					else if (propertyInfo.PropertyType == typeof(double))
					{
						funName = "SerializeDouble";
					}
					else if (propertyInfo.PropertyType == typeof(List<double>))
					{
						funName = "SerializeDoubleList";
					}
					else if (propertyInfo.PropertyType == typeof(long))
					{
						funName = "SerializeLong";
					}
					else if (propertyInfo.PropertyType == typeof(List<long>))
					{
						funName = "SerializeLongList";
					}
					else if (propertyInfo.PropertyType == typeof(float))
					{
						funName = "SerializeFloat";
					}
					else if (propertyInfo.PropertyType == typeof(List<float>))
					{
						funName = "SerializeFloatList";
					}
					else if (propertyInfo.PropertyType == typeof(bool))
					{
						funName = "SerializeBool";
					}
					else if (propertyInfo.PropertyType == typeof(List<bool>))
					{
						funName = "SerializeBoolList";
					}
					else if (propertyInfo.PropertyType == typeof(string))
					{
						funName = "SerializeString";
					}
					else if (propertyInfo.PropertyType == typeof(List<string>))
					{
						funName = "SerializeStringList";
					}
					if (!string.IsNullOrEmpty(funName))
					{
						MethodInfo fun = typeof(HopeProtocol).GetMethods().FirstOrDefault((MethodInfo p) => p.Name == funName);
						// list2.Count - 1 is the index of the slot added for this property; for
						// example, the third included property writes to ms[2].
						list.Add(Expression.Call(fun, arg, code, Expression.ArrayAccess(parameterExpression2, Expression.Constant(list2.Count - 1, typeof(int))), waiting));
					}
					else
					{
						Console.WriteLine("funName not supported for " + ((propertyInfo.PropertyType != null) ? propertyInfo.PropertyType.ToString() : ""));
					}
				}
			}
			// The calls run in property order, after ms has been created with all its empty slots.
			BlockExpression body = Expression.Block(list);
			LabelTarget returnTarget = Expression.Label(typeof(byte[][]));
			BlockExpression body2 = Expression.Block(new ParameterExpression[1]
			{
				parameterExpression2
			}, Expression.Assign(parameterExpression2, Expression.NewArrayInit(typeof(byte[]), list2)), body, Expression.Return(returnTarget, parameterExpression2), Expression.Label(returnTarget, parameterExpression2));
			Expression<Func<T, byte[][]>> expression = Expression.Lambda<Func<T, byte[][]>>(body2, parameterExpression);
			return expression.Compile();
		}

		/// <summary>
		/// Returns null for value types and string. The lambda creates an empty Dictionary&lt;byte,
		/// object&gt; and a new T, passes the input bytes and the dictionary to
		/// HopeProtocol.Deserialize, then calls ConvertList or ConvertSingle for each included
		/// property with the dictionary, its code and the property's current value.
		/// </summary>
		private static Func<byte[], T> GetDeserializeFunc()
		{
			ParameterExpression parameterExpression = Expression.Parameter(typeof(byte[]), "b");
			ParameterExpression parameterExpression2 = Expression.Parameter(typeof(T), "x");
			ParameterExpression parameterExpression3 = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
			if (!typeof(T).IsClass || typeof(T) == typeof(string))
			{
				return null;
			}
			List<Expression> list = new List<Expression>();
			byte b = 0;
			PropertyInfo[] properties = typeof(T).GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				b = (byte)(b + 1);
				NetworkDataMemberAttribute networkDataMemberAttribute = (NetworkDataMemberAttribute)propertyInfo.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
				if (networkDataMemberAttribute == null && !Debuger.debugMode)
				{
					continue;
				}
				// Must produce the same code as the serializer for the same property, so both
				// loops share the counter and the attribute rule.
				byte code = Debuger.debugMode ? b : networkDataMemberAttribute.Code;
				// Any non-array property type that implements IList goes through ConvertList, typed
				// by its first generic argument. All other types go through ConvertSingle.
				bool flag = !propertyInfo.PropertyType.IsArray && propertyInfo.PropertyType.GetInterfaces().FirstOrDefault((Type p) => p == typeof(IList)) != null;
				if (flag)
				{
					MethodInfo methodInfo = typeof(HopeProtocol).GetMethods().FirstOrDefault((MethodInfo p) => p.Name == "ConvertList");
					// Takes the first generic argument, so an IList property type must be generic
					// (for example, List<int> gives int).
					methodInfo = methodInfo.MakeGenericMethod(propertyInfo.PropertyType.GetGenericArguments()[0]);
					list.Add(Expression.Call(methodInfo, parameterExpression3, Expression.Constant(code, typeof(byte)), Expression.Property(parameterExpression2, typeof(T).GetProperty(propertyInfo.Name))));
				}
				else
				{
					MethodInfo methodInfo = typeof(HopeProtocol).GetMethods().FirstOrDefault((MethodInfo p) => p.Name == "ConvertSingle");
					methodInfo = methodInfo.MakeGenericMethod(propertyInfo.PropertyType);
					list.Add(Expression.Call(methodInfo, parameterExpression3, Expression.Constant(code, typeof(byte)), Expression.Property(parameterExpression2, typeof(T).GetProperty(propertyInfo.Name))));
				}
			}
			BlockExpression body = Expression.Block(list);
			LabelTarget returnTarget = Expression.Label(typeof(T));
			// Expression.New(typeof(T)) needs a public parameterless constructor; without one,
			// building fails when the static fields initialize.
			BlockExpression body2 = Expression.Block(new ParameterExpression[2]
			{
				parameterExpression3,
				parameterExpression2
			}, Expression.Assign(parameterExpression3, Expression.New(typeof(Dictionary<byte, object>))), Expression.Assign(parameterExpression2, Expression.New(typeof(T))), Expression.Call(typeof(HopeProtocol).GetMethod("Deserialize", new Type[2]
			{
				typeof(byte[]),
				typeof(Dictionary<byte, object>)
			}), parameterExpression, parameterExpression3), body, Expression.Return(returnTarget, parameterExpression2), Expression.Label(returnTarget, parameterExpression2));
			// The label returns x, the object populated by the calls above.
			Expression<Func<byte[], T>> expression = Expression.Lambda<Func<byte[], T>>(body2, parameterExpression);
			return expression.Compile();
		}
	}
}
