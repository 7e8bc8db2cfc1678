/*
 * Finds embedded resources by short name across a list of assemblies and opens them as streams.
 * The entry and executing assemblies are registered first. The search runs from the most recently
 * added assembly backwards, so a later assembly's resource of the same name wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CalnoVia.Utility
{
	public class ResourceLoader
	{
		private readonly List<Assembly> assemblies;

		public ResourceLoader()
		{
			assemblies = new List<Assembly>();
			AddAssembly(Assembly.GetEntryAssembly()!);
			AddAssembly(Assembly.GetExecutingAssembly());
		}

		public void AddAssembly(Assembly assembly)
		{
			// Registering an assembly again is ignored, so it keeps its original search position.
			if(!assemblies.Contains(assembly)) {
				assemblies.Add(assembly);
			}
		}

		/// <summary>
		/// Get a resource stream from an embedded resource by name
		/// </summary>
		/// <exception cref="ArgumentException"></exception>
		public Stream GetStream(string name)
		{
			(var assembly, var resourceName) = GetResourceAssemblyAndName(name);
			if(assembly is null || resourceName is null) {
				throw new ArgumentException("Resource '" +name+ "' not found");
			}
			Stream resourceStream;
			try {
				resourceStream = assembly.GetManifestResourceStream(resourceName)!;
				if(resourceStream is null) {
					throw new ArgumentException("Error getting resource stream for " + resourceName);
				}
			} catch(Exception e) {
				// Any failure here, including the null stream case above, is rethrown with the
				// requested name and the original exception as inner.
				throw new ArgumentException("Error getting manifest resource stream for '" + name + "'", e);
			}

			return resourceStream;			
		}
		public (Assembly? assembly, string? name) GetResourceAssemblyAndName(string name)
		{
			for(var i = assemblies.Count - 1; i >= 0; i--) {
				var assembly = assemblies[i];
				var resourceName = GetResourceName(assemblies[i], name);
				if(resourceName is not null) {
					return (assembly, resourceName);
				}
			}
			return (null, null);
		}
		public string? GetResourceName(Assembly assembly, string name)
		{
			// The full name must match exactly, case included: assembly Lib with name data.txt
			// looks for Lib.data.txt.
			string resourceName = assembly.GetName().Name! + "." + name;

			foreach(var r in assembly.GetManifestResourceNames()) {
				if(r.Equals(resourceName)) {
					return r;
				}
			}

			return null; // not found
		}
	}
}
