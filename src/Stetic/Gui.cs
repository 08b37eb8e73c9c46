/*
 * Initialize only sets a static flag once, and both action-group lookups return null.
 */
using System;
using Gtk;
using Stetic;

namespace Stetic
{
	internal class Gui
	{
#pragma warning disable 169
		private static bool initialized;
#pragma warning restore

		public Gui () 
		{
		}

		internal static void Initialize (Gtk.Widget iconRenderer)
		{
			if (!initialized) {
				initialized = true;
			}
		}
	}

	internal class ActionGroups
	{
		public ActionGroups ()
		{
		}

		public static ActionGroup GetActionGroup (Type type)
		{
			// Looks up by the type's full name.
			return GetActionGroup (type.FullName);
		}

		public static ActionGroup GetActionGroup (string name)
		{
			return null;
		}
	}
}
