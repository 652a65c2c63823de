// Stand-in for Unity's script attributes (Unity 3.5/4.x API); only RequireComponent carries data.
using System;

namespace UnityEngine
{
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is ignored in this stub; Unity's attribute keeps it.
		/// </summary>
		public AddComponentMenu(string p_menuName)
		{
		}
	}

	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string p_name)
		{
		}
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type p_type)
		{
			m_Type0 = p_type;
		}
	}
}
