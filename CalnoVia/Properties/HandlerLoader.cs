using System.Reflection;

namespace CalnoVia.Properties;

/// <summary>
/// Makes a handler named in the definitions: the type is found by its full name (or an
/// assembly-qualified name) in the loaded assemblies, or by its plain name in this library, and
/// made with the arguments given (or with none when it has no constructor for them).
/// </summary>
public static class HandlerLoader<T> where T : class
{
    public static T GetHandler(string typeName, params object[] args)
    {
        Type type = FindType(typeName)
            ?? throw new TypeLoadException($"Handler type '{typeName}' not found");
        if (!typeof(T).IsAssignableFrom(type))
        {
            throw new InvalidCastException($"Handler type '{typeName}' is not a {typeof(T).Name}");
        }
        // A handler that keeps no state, such as GroupDialogHandlerDefault, may have no
        // constructor taking the arguments; it is made with none.
        Type[] argTypes = args.Select(a => a?.GetType() ?? typeof(object)).ToArray();
        if (args.Length > 0 && type.GetConstructor(argTypes) is null && type.GetConstructor(Type.EmptyTypes) is not null
            && !type.GetConstructors().Any(c => c.GetParameters().Length == args.Length))
        {
            return (T)Activator.CreateInstance(type)!;
        }
        return (T)Activator.CreateInstance(type, args)!;
    }

    private static Type? FindType(string typeName)
    {
        Type? type = Type.GetType(typeName, throwOnError: false);
        if (type is not null)
        {
            return type;
        }

        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            type = assembly.GetType(typeName, throwOnError: false);
            if (type is not null)
            {
                return type;
            }
        }

        // A plain class name: the handlers of the library are all in its own assembly.
        foreach (Type t in typeof(HandlerLoader<T>).Assembly.GetTypes())
        {
            if (t.Name == typeName && typeof(T).IsAssignableFrom(t))
            {
                return t;
            }
        }
        return null;
    }
}
