/*
 * Declares Tool1, Tool2 and Tool5 through Tool8, each holding no state and only an empty
 * parameterless constructor.
 */
namespace BrariTix.Infrastructure.Adapters;

public class Tool1
{
    public Tool1()
    {
        
    }
}

public class Tool2
{
    public Tool2()
    {
        
    }
}

public class Tool5
{
    public Tool5()
    {
        
    }
}

public class Tool6
{
    public Tool6()
    {
        
    }
}

public class Tool7
{
    public Tool7()
    {
        
    }
}

public class Tool8
{
    public Tool8()
    {
        
    }
}
