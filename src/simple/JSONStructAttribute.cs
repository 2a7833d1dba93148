/*
 * An attribute holding a struct name and an optional Type, read through Name and Target; Target
 * stays null when the one-argument constructor is used.
 */
using System;

namespace simple
{
	public class JSONStructAttribute : Attribute
	{
		private string sName;
		private Type cTarget;
		
		public JSONStructAttribute(string structName)
		{
			this.sName = structName;
		}
		
		public JSONStructAttribute(string structName,Type target) : this(structName)
		{
			this.cTarget = target;
		}

		public string Name
		{
			get {
				return sName;
			}
		}
		
		public Type Target
		{
			get {
				return cTarget;
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("[JSONStructAttribute: Name={0}, Target={1}]", Name, Target);
		}
	}
}
