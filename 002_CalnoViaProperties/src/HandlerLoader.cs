using System.Reflection;

namespace CalnoVia.Properties;

/// <summary>
/// Makes a handler named in the definitions: the type is found by its full name (or an
/// assembly-qualified name) in the loaded assemblies, or by its plain name in this library, and
/// made with the arguments given.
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
