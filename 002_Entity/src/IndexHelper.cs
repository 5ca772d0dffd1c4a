using System;
using ZenroTia.Entity;

/// <summary>
/// Whether an id names an existing user, blog, project or department, by the in-memory holders.
/// </summary>
public static class IndexHelper
{
    public static bool IsUser(int id)
    {
        return id > 0 && Users.Find(id).id == id;
    }

    public static bool IsBlog(int id)
    {
        return id > 0 && XBlogs.Load(id).id == id;
    }

    public static bool IsProject(int id)
    {
        return id > 0 && XProjects.Load(id).id == id;
    }

    public static bool IsDepartment(int id)
    {
        return id > 0 && XDepartments.Load(id).id == id;
    }
}
