/*
 * Holds one form field: its name, default and entered values, required flag, display order and
 * list choices.
 */
using System;
using System.Collections.Generic;

namespace MidaDor
{
	public class Attribute
	{
		public string Name;
		public string DefaultValue;
		public UniqueIdEnum UniqueID;
		public bool Required;
		public bool AllowTyping;
		public int DisplayOrder;
		public List<AttributeList.NameAndOrder> ListItems;
		public string Value;
	}
}
