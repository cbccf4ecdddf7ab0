namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Represents an object whose stored state can be updated.
    /// </summary>
    public interface IUpdateableObject
    {
        /// <summary>
        /// This writes changes back into the stored form of the object.
        /// </summary>
        void Update();
    }
}
