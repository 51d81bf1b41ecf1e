// Replacement for the maker's VelviNia.CommandHandlers console runner: calls a [CommandHandler] method by its name.
using System;
using System.Reflection;
using Opencoding.CommandHandlerSystem;

namespace VelviNia.CommandHandlers
{
	public static class CommandHandlerInvoker
	{
		/// <summary>
		/// Runs the static method whose [CommandHandler] Name matches, filling missing arguments with
		/// their defaults. False when no such command exists.
		/// </summary>
		public static bool Invoke(string name, params object[] args)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException)
				{
					continue;
				}
				foreach (Type type in types)
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						CommandHandlerAttribute attribute = (CommandHandlerAttribute)Attribute.GetCustomAttribute(method, typeof(CommandHandlerAttribute));
						if (attribute == null || (attribute.Name ?? method.Name) != name)
						{
							continue;
						}
						ParameterInfo[] parameters = method.GetParameters();
						object[] values = new object[parameters.Length];
						for (int i = 0; i < parameters.Length; i++)
						{
							values[i] = args != null && i < args.Length
								? Convert.ChangeType(args[i], parameters[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture)
								: (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null);
						}
						method.Invoke(null, values);
						return true;
					}
				}
			}
			return false;
		}
	}
}
