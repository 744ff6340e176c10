namespace SymbolBuilder
{
    /// <summary>Defines a local variable in a scope block</summary>
    public class LocalVariableEntry
	{
		/// <summary>Local variable name</summary>
		public string Name;

        /// <summary>Local variable signature</summary>
        public byte[] Signature;

        /// <summary>First address block of variable</summary>
        public int Index;

        /// <summary>Second address block of variable</summary>
        public int Size;
	}
}
