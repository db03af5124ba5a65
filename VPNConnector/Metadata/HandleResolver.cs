/*
 * Resolves metadata tokens into runtime type and field handles through one shared module handle.
 */
using System;

namespace Metadata;

internal class HandleResolver
{
	internal static RuntimeTypeHandle GetTypeHandle(int token)
	{
		return ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
	}

	internal static RuntimeFieldHandle GetFieldHandle(int token)
	{
		return ModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
	}

	/// <summary>
	/// Taken from the first module of this class's assembly, so every token is read against that
	/// module only.
	/// </summary>
	internal static ModuleHandle ModuleHandle = typeof(HandleResolver).Assembly.GetModules()[0].ModuleHandle;
}
