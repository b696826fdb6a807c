using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using BrataLix;

namespace LanmeBex
{
    //------ The extension method below gets the description of an Enum Item 
    //------ Here is an example of its use:

    internal class EnumDescriptionExample
    {
        public static void Run()
        {
            var cat = Animals.Cat;
            // Members without a Description attribute print their enum name instead.
            PrintGlobalMethod.Print(cat.GetDescription());
            var dog = Animals.Dog;
            PrintGlobalMethod.Print(dog.GetDescription());
            var bird = Animals.Bird;
            PrintGlobalMethod.Print(bird.GetDescription());
            PrintGlobalMethod.Print(bird.ToString());  // Bird
        }
 
    }

    public static class EnumDescriptionExtensions
    {
        //https://blogs.msdn.microsoft.com/abhinaba/2006/05/13/custom-enum-descriptions-in-c-part-2/
        public static string GetDescription(this Enum e)
        {
            //checks all custom attributes and casts to Description attribute
            return (e.GetType()
                    .GetTypeInfo()
                    .GetMember(e.ToString())
                    .FirstOrDefault(member => member.MemberType == System.Reflection.MemberTypes.Field)
                    ?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .SingleOrDefault() as DescriptionAttribute)?.Description ?? e.ToString();
        }
    }
}
