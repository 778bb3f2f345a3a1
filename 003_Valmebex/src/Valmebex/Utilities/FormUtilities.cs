using System;
using System.Windows.Forms;
using System.Reflection;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Collection of Form related helper classes
	/// </summary>
	public class FormUtilities
	{
		/// <summary>
		/// Handler called for each control visited by <see cref="RecurseContols"/>.
		/// </summary>
		/// <param name="objControl">The visited control</param>
		/// <param name="objData">User defined value</param>
		public delegate void RecurseControlsHandler(Control objControl, object objData);

		/// <summary>
		/// recursive function to visit controls 
		/// </summary>
		/// <param name="objControl">Root control</param>
		/// <param name="OnRecurseControlsHandler">Event for each recursion iteration</param>
		/// <param name="objData">User defined value</param>
		public static void RecurseContols(Control objControl, RecurseControlsHandler OnRecurseControlsHandler, object objData) 
		{
			// Checked at every level of the recursion; a plain Exception is thrown.
			if (OnRecurseControlsHandler == null)
				throw new Exception("No event handler specified");

			// Pre-order: a parent is visited before its children.
			OnRecurseControlsHandler(objControl, objData);

			foreach(Control objChildControl in objControl.Controls)
				RecurseContols(objChildControl, OnRecurseControlsHandler, objData);
		}

		/// <summary>
		/// Recursive to all controls starting with the supplied control and assign an event
		/// </summary>
		/// <param name="objControl">Root control</param>
		/// <param name="strEventName">Event name</param>
		/// <param name="objDelegate">Delegate for the event</param>
		public static void RecursiveEventAssign(Control objControl, string strEventName, Delegate objDelegate)
		{
			// Looked up on each control's own type, including non-public events; controls without
			// the event are skipped.
			EventInfo objEventInfo = objControl.GetType().GetEvent(strEventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			if (objEventInfo != null)
			{
				try
				{
					// A failure such as a delegate type that does not match the event is swallowed
					// for that control, and the walk continues.
					objEventInfo.AddEventHandler(objControl, objDelegate);
				}
				catch
				{}
			}
			
			foreach (Control objChildControl in objControl.Controls)
				RecursiveEventAssign(objChildControl, strEventName, objDelegate);
		}

		/// <summary>
		/// Recursive to all controls starting with the supplied control and remove an event
		/// </summary>
		/// <param name="objControl">Root control</param>
		/// <param name="strEventName">Event name</param>
		/// <param name="objDelegate">Delegate for the event</param>
		public static void RecursiveEventUnassign(Control objControl, string strEventName, Delegate objDelegate)
		{
			EventInfo objEventInfo = objControl.GetType().GetEvent(strEventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			// There is no catch here, so a failure stops the walk at that control.
			if (objEventInfo != null)
				objEventInfo.RemoveEventHandler(objControl, objDelegate);
			
			foreach (Control objChildControl in objControl.Controls)
				RecursiveEventUnassign(objChildControl, strEventName, objDelegate);
		}

		/// <summary>
		/// Recursive to change property values starting with the supplied control 
		/// </summary>
		/// <param name="objControl">Root control</param>
		/// <param name="strPropertyName">Property name</param>
		/// <param name="objValue">Property value</param>
		public static void RecursivePropertyAssign(Control objControl, string strPropertyName, object objValue)
		{
			// Public instance properties only. A control without the property is skipped; a
			// read-only property or a value of the wrong type throws and stops the walk.
			PropertyInfo objPropertyInfo = objControl.GetType().GetProperty(strPropertyName);

			if (objPropertyInfo != null)
				objPropertyInfo.SetValue(objControl, objValue, null);

			foreach (Control objChildControl in objControl.Controls)
				RecursivePropertyAssign(objChildControl, strPropertyName, objValue);
		}

		/// <summary>
		/// recursively set "enabled", works in cases where setting
		/// the parent's "enable" won't change the state of all the children
		/// </summary>
		/// <param name="objControl"></param>
		/// <param name="bEnabled"></param>
		public static void EnableControlAndAllChildren(Control objControl, bool bEnabled)
		{
			// Every descendant is set directly, so enabling also enables children that were
			// disabled before.
			RecursivePropertyAssign(objControl, "Enabled", bEnabled);
		}

		// Persistence functions - don't seem to fit well into another class.
		/// <summary>
		/// Method to save the state of a form.
		/// </summary>
		/// <param name="objForm"></param>
		/// <param name="objConfigFile"></param>
		public static void SaveFormPosition(Form objForm, ConfigFile objConfigFile)
		{
			// The state is always saved. The bounds are saved only in Normal state, so the last
			// normal bounds are kept rather than the maximized size or the minimized placement.
			objConfigFile.SetString("WindowPosition", "State", objForm.WindowState.ToString());

			if (objForm.WindowState == FormWindowState.Normal)
			{
				objConfigFile.SetInteger("WindowPosition", "Left", objForm.Left);
				objConfigFile.SetInteger("WindowPosition", "Top", objForm.Top);
				objConfigFile.SetInteger("WindowPosition", "Width", objForm.Width);
				objConfigFile.SetInteger("WindowPosition", "Height", objForm.Height);
			}
		}

		/// <summary>
		/// Method to load the state of a form. Changes appear before the form is shown to eliminate flicker.
		/// </summary>
		/// <param name="objForm"></param>
		/// <param name="objConfigFile"></param>
		public static void RestoreFormPosition(Form objForm, ConfigFile objConfigFile)
		{
			// Current values are the defaults, so missing keys leave the form unchanged. The
			// bounds are set before the state, so a maximized window returns to these bounds when
			// restored.
			objForm.Left = objConfigFile.GetInteger("WindowPosition", "Left", objForm.Left);
			objForm.Top = objConfigFile.GetInteger("WindowPosition", "Top", objForm.Top);
			objForm.Width = objConfigFile.GetInteger("WindowPosition", "Width", objForm.Width);
			objForm.Height = objConfigFile.GetInteger("WindowPosition", "Height", objForm.Height);

			// Matched by prefix after upper-casing, so "Maximized" and "Minimized" are recognized;
			// any other text gives Normal.
			string strWindowState = objConfigFile.GetString("WindowPosition", "State", objForm.WindowState.ToString()).ToUpper();
			if (strWindowState.StartsWith("MAX")) 
				objForm.WindowState = FormWindowState.Maximized;
			else if (strWindowState.StartsWith("MIN")) 
				objForm.WindowState = FormWindowState.Minimized;
			else 
				objForm.WindowState = FormWindowState.Normal;
		}
	}
}
