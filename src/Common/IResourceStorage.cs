namespace Elravan.Common.Resources
{
    /// <summary>
    /// A storage that hands out asset handles.
    /// </summary>
    public interface IResourceStorage
    {
    }
}
