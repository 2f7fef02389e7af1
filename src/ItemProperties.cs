/*
 * Holds an item's display and input flags as plain read-write properties with no checks or side
 * effects; each setter stores its value directly.
 */
namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// Properties specific to an item.
		/// </summary>
		internal class ItemProperties
		{
			/// <summary>
			/// Defaults are visible, writable, not enabled, not always enabled, no required
			/// constraint and no case conversion; these differ from ItemBase, whose IItem getters
			/// report enabled and read-only.
			/// </summary>
			private bool _visible = true;
			private bool _readOnly = false;
			private bool _enabled = false;
			private bool _alwaysEnabled = false;
			private RequiredLevel _requiredLevel = RequiredLevel.NoConstraint;
			private ValueCase _valueCase = ValueCase.NoConversion;

			#region Standard

			public bool Visible
			{
				get
				{
					return _visible;
				}
				set
				{
					_visible = value;
				}
			}

			public bool ReadOnly
			{
				get
				{
					return _readOnly;
				}
				set
				{
					_readOnly = value;
				}
			}

			public bool Enabled
			{
				get
				{
					return _enabled;
				}
				set
				{
					_enabled = value;
				}
			}

			public bool AlwaysEnabled
			{
				get
				{
					return _alwaysEnabled;
				}
				set
				{
					_alwaysEnabled = value;
				}
			}

			public RequiredLevel RequiredLevel
			{
				get
				{
					return _requiredLevel;
				}
				set
				{
					_requiredLevel = value;
				}
			}

			public ValueCase ValueCase
			{
				get
				{
					return _valueCase;
				}
				set
				{
					_valueCase = value;
				}
			}

			#endregion
		}
	}
}
