/*
 * Checks that a value named by a lambda such as () => request.Name is not null and returns it,
 * using the expression tree to put the member's name into the error. The two ForArgumentMember
 * overloads handle references and nullable structs. Both need a member reached through another
 * member and throw ArgumentException naming the outer member as the argument. For accepts any
 * single member access and throws InvalidOperationException. Each call compiles the expression
 * before evaluating it.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace GardeLor.App.Core.Shared.Ensure
{
	public static class EnsureNotNull
	{
		[Localizable(false)]
		private const string WrongExpressionMessage = "Wrong expression\nshould be called with expression like\n() => PropertyName";

		[Localizable(false)]
		private const string WrongUnaryExpressionMessage = "Wrong unary expression\nshould be called with expression like\n() => PropertyName";

		[Localizable(false)]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static T ForArgumentMember<T>(Expression<Func<T>> expression, string argumentName = null)
		{
			if (expression == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("expression");
			}
			MemberExpression memberExpression = FindMemberExpression(expression);
			(string propertyName, Type declaringType, string argName) property = GetPropertyFromExpression(memberExpression);
			string propertyName = property.propertyName;
			Type declaringType = property.declaringType;
			string argName = property.argName;
			if (argumentName == null)
			{
				argumentName = argName;
			}
			// Compiling builds a new delegate on every call, so this check costs far more than a
			// plain null test.
			T value = expression.Compile()();
			if (value == null)
			{
				throw new ArgumentException("Property " + propertyName + " of type " + declaringType.Name + " must be set.", argumentName);
			}
			return value;
		}

		[Localizable(false)]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static T ForArgumentMember<T>(Expression<Func<T?>> expression, string argumentName = null) where T : struct
		{
			if (expression == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("expression");
			}
			MemberExpression memberExpression = FindMemberExpression(expression);
			(string propertyName, Type declaringType, string argName) property = GetPropertyFromExpression(memberExpression);
			string propertyName = property.propertyName;
			Type declaringType = property.declaringType;
			string argName = property.argName;
			if (argumentName == null)
			{
				argumentName = argName;
			}
			T? value = expression.Compile()();
			if (!value.HasValue)
			{
				throw new ArgumentException("Property " + propertyName + " of type " + declaringType.Name + " must be set.", argumentName);
			}
			// Unwraps the nullable so the caller receives T rather than T?.
			return value.GetValueOrDefault();
		}

		[Localizable(false)]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static T For<T>(Expression<Func<T>> expression)
		{
			if (expression == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("expression");
			}
			var memberName = FindMemberExpression(expression).Member.Name;
			T value = expression.Compile()();
			if (value == null)
			{
				throw new InvalidOperationException(memberName + " must be set.");
			}
			return value;
		}

		private static (string propertyName, Type declaringType, string argName) GetPropertyFromExpression(MemberExpression memberExpression)
		{
			MemberInfo member = memberExpression.Member;
			var declaringType = member.DeclaringType;
			if (declaringType == null)
			{
				throw new ArgumentException(WrongExpressionMessage, "memberExpression");
			}
			// A direct access such as () => Name has the owning instance as a constant, not a
			// member, for its parent, so it is rejected. A static member has no parent and is
			// rejected too.
			if (!(memberExpression.Expression is MemberExpression parentExpression))
			{
				throw new ArgumentException(WrongExpressionMessage, "memberExpression");
			}
			return new ValueTuple<string, Type, string>(member.Name, declaringType, parentExpression.Member.Name);
		}

		private static MemberExpression FindMemberExpression<T>(Expression<Func<T>> expression)
		{
			Expression body = expression.Body;
			switch (body)
			{
				case MemberExpression memberExpression:
					return memberExpression;
				// A unary node wraps the member when the lambda converts it, for example an int
				// boxed to object, and the member inside that node is used.
				case UnaryExpression unaryExpression:
					if (unaryExpression.Operand is MemberExpression operandExpression)
					{
						return operandExpression;
					}
					throw new ArgumentException(WrongUnaryExpressionMessage, "expression");
				default:
					throw new ArgumentException(WrongExpressionMessage, "expression");
			}
		}
	}
}
