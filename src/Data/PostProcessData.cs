/*
 * Declares an empty data class whose only member is a public parameterless constructor.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    class PostProcessData
    {
        public PostProcessData()
        {
        }
    }
}
