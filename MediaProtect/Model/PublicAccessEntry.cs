/*
 * Declares an empty model class with no members, so it carries no data.
 */
namespace MediaProtect.Model
{
    public class PublicAccessEntry
    {
    }
}
