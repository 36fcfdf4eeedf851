namespace Galtetro.DTO
{
    /// <summary>
    /// A user's role in a project. Written may edit every row and column; the project owner and
    /// managers may also change the table structure; assistants and reviewers work within the
    /// permissions each node, row and column grants them.
    /// </summary>
    public enum UserRole
    {
        Manager,
        Assistant,
        Reviewer,
        ProjectOwner,
        Written
    }
}
