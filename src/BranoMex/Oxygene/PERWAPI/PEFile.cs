namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>A PE file being written, identified by its own GUID</summary>
    public class PEFile
    {
        private readonly System.Guid guid = System.Guid.NewGuid();

        /// <summary>Gets the GUID that identifies the PE file</summary>
        public System.Guid Guid()
        {
            return guid;
        }
    }
}
