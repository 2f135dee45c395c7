using System;

namespace SOLNEDEX.Example
{
    /// <summary>
    /// Plays the sorting host: opens the cart line, then sorts each parcel read from standard input,
    /// one "expNo sectionCode expCompanyCode" a line, and prints each result code.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            CYDAREL cydarel = new CYDAREL();
            Console.WriteLine(cydarel.CYDAREL_ComOpen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] fields = line.Split(' ');
                Console.WriteLine(cydarel.CYDAREL_MoveCar(Field(fields, 0), Field(fields, 1), Field(fields, 2)));
            }
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : "";
        }
    }
}
