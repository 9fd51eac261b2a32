/*
 * Builds and caches one compiled factory per concrete type. Each factory calls the type's first
 * public constructor and returns the instance as TParent, or null when the type is not assignable
 * to TParent. TryCreate runs the factory and reports whether the result is not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

//******************************************************
//* 类型实例化工具类
//* 通过Express Tree直接赋值到TParent类型上
//******************************************************

namespace Hope.Common.Protocol
{
    /// <summary>
    ///     类型实例化工具类
    ///     使用cache的方式构建TypeCreator
    /// </summary>
    public static class TypeCreatorExpressionTree<TParent>
    {
        /// <summary>
        ///     存储着已经构建好的构造器
        /// </summary>
        private static readonly Dictionary<Type, Func<TParent>> ChildDictionary = new Dictionary<Type, Func<TParent>>();

        /// <summary>
        ///     获取指定类型childType的构造器
        /// </summary>
        /// <param name="childType"></param>
        /// <returns></returns>
        public static Func<TParent> GetNewFunction(Type childType)
        {
            Func<TParent> result;
            // The cache is a static dictionary for each TParent, so compilation happens only on
            // the first request for each child type.
            if (ChildDictionary.TryGetValue(childType, out result))
            {
                return result;
            }
            //c
            var parameter = Expression.Parameter(childType, "c");
            //label<TChild>()
            var label = Expression.Label(childType);
            // Expression.New is given no arguments, so the first public constructor must take
            // none; a type with no public constructor passes null, and building the expression
            // then fails.
            var constructorInfo = childType.GetConstructors().FirstOrDefault();
            //{TChild c; c = new TChild() ; return c }
            var block = Expression.Block(new[] {parameter},
                //c = new TChild()
                Expression.Assign(parameter, Expression.New(constructorInfo)),
                //return c
                Expression.Return(label, parameter),
                Expression.Label(label, parameter));

            // Expression.TypeAs gives null instead of throwing when childType cannot be cast to
            // TParent, which is what TryCreate relies on.
            result = Expression.Lambda<Func<TParent>>(Expression.TypeAs(block, typeof (TParent))).Compile();
            ChildDictionary.Add(childType, result);
            return result;
        }

        public static bool TryCreate(Type childType, out TParent parent)
        {
            parent = GetNewFunction(childType)();
            return parent != null;
        }

        public static bool TryCreate(out TParent parent)
        {
            parent = GetNewFunction(typeof (TParent))();
            return parent != null;
        }
    }
}
