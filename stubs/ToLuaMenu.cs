// Stand-in for tolua#'s editor menu class; CSharpAPIGenerator.cs names its BindType.
public class ToLuaMenu
{
    public class BindType
    {
    }
}
