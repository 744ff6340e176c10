namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>A PE file being written, identified by its own GUID</summary>
    public class PEFile : PeOutputInfo
    {
        private readonly System.Guid guid = System.Guid.NewGuid();

        System.Guid PeOutputInfo.Guid()
        {
            return guid;
        }
    }
}
