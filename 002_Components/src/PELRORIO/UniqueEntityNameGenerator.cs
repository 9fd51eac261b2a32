/*
 * Returns the desired name if it is unused; otherwise it appends 0, 1, 2 and so on until the name
 * is free. For example, with Unit and Unit0 taken, it returns Unit1.
 */
using System.Collections.Generic;

namespace PELRORIO
{
    public static class UniqueEntityNameGenerator
    {
        public static string GenerateUniqueName(string desiredEntityName, List<string> existingEntityNames)
        {
            var newName = desiredEntityName;
            var counter = 0;

            while (existingEntityNames.Contains(newName))
            {
               
                newName = $"{desiredEntityName}{counter}";
                counter++;
            }
         
            return newName;
        }
    }
}
