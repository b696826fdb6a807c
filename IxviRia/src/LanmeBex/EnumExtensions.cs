/*
 * Reads the DescriptionAttribute on an enum value's field, falling back to the value's name, with
 * a small example that prints the results.
 */
using System;
using System.Linq;

namespace LanmeBex
{
    using System.ComponentModel;
    using System.Reflection;

    using BrataLix;

    // Animals is declared in Animals.cs.
    internal class EnumDescriptionExample
    {
        public static void Run()
        {
            var test = Animals.Cat;
            PrintGlobalMethod.Print(test.GetDescription()); // "Katze"
            test = Animals.Dog;
            PrintGlobalMethod.Print(test.GetDescription()); // "Hund"
            test = Animals.Bird;
            PrintGlobalMethod.Print(test.GetDescription()); // "Bird" (no description, fallback to variable's name)
            PrintGlobalMethod.Print(test.ToString());
        }
    }


    public static class EnumDescriptionExtensions
    {
        public static string GetDescription(this Enum e)
        {
            // Looks up the field named by ToString(); a value naming no single field, such as a
            // combined flags value or an undefined number, or a field without the attribute,
            // yields null, so the result falls back to ToString().
            return (e
                .GetType()
                .GetTypeInfo()
                .GetMember(e.ToString())
                .FirstOrDefault(member => member.MemberType == MemberTypes.Field)
                ?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault()
                as DescriptionAttribute)
                    ?.Description
                ?? e.ToString();
        }
    }
}
