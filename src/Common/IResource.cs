namespace Elravan.Common.Resources
{
    /// <summary>
    /// A handle for one named asset; disposing it gives the asset back to its owner.
    /// </summary>
    public interface IResource
    {
        string ResourceName { get; }
        void Dispose();
    }
}
