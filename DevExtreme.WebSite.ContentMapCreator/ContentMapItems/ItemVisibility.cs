/*
 * Visibility states of an API item; Undefined is the default value.
 */
namespace DevExtreme.WebSite.ContentMapCreator.ContentMapItems
{
    public enum ItemVisibility
    {
        Undefined,
        Hidden,
        Visible
    }
}
