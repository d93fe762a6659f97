/*
 * Lazily builds one shared bq context and, per thread, a stream from a named manifest resource and
 * a key from StringResolver. Only the GetInstance call that creates the context also hands that
 * stream and a new Serializer to eyz.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class EmbeddedResources
{
	public static string GetDecryptionKey()
	{
		return StringResolver.GetString(-280914098);
	}

	public static Stream GetResourceStream()
	{
		// resourceStream is thread-static, so each thread builds its own stream once and reuses it
		// afterwards.
		if (EmbeddedResources.resourceStream == null)
		{
			byte[] buffer = new byte[0];

			EmbeddedResources.resourceStream = hd.gta(typeof(EmbeddedResources).Assembly.GetManifestResourceStream("10648e988e50438b13212fda6e86e4ca"), buffer, EmbeddedResources.GetDecryptionKey());
		}
		return EmbeddedResources.resourceStream;
	}

	internal static void InvokeWithStream(Serializer serializer)
	{
		object[] array = new object[1];
		array[0] = serializer;
		EmbeddedResources.GetInstance().eyz(EmbeddedResources.GetResourceStream(), "", array);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public static Serializer GetInstance()
	{
		bool created = default(bool);
		if (EmbeddedResources.context == null)
		{
			EmbeddedResources.context = new bq();
			created = true;
		}
		Serializer serializer = new Serializer(EmbeddedResources.context);
		if (created)
		{
			// InvokeWithStream re-enters GetInstance on this thread; the Synchronized lock is
			// re-entrant and context is now set, so the inner call only returns another
			// Serializer.
			EmbeddedResources.InvokeWithStream(serializer);
		}
		return serializer;
	}

	private static bq context;

	[ThreadStatic]
	private static Stream resourceStream;
}
