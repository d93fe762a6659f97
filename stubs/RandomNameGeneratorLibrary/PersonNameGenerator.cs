// Stand-in for the RandomNameGeneratorLibrary library: random person names from small built-in lists.
using System;

namespace RandomNameGeneratorLibrary
{
    public class PersonNameGenerator
    {
        private static readonly string[] MaleFirstNames =
        {
            "Aaron", "Adam", "Andrew", "Benjamin", "Caleb", "Daniel", "David", "Edward", "Elias", "Gabriel",
            "George", "Henry", "Isaac", "Jacob", "James", "John", "Jonathan", "Joseph", "Joshua", "Luke",
            "Mark", "Matthew", "Michael", "Nathan", "Noah", "Paul", "Peter", "Philip", "Samuel", "Thomas",
        };

        private static readonly string[] FemaleFirstNames =
        {
            "Abigail", "Alice", "Anna", "Charlotte", "Chloe", "Claire", "Deborah", "Eleanor", "Elizabeth", "Emily",
            "Emma", "Esther", "Grace", "Hannah", "Helen", "Julia", "Laura", "Leah", "Lydia", "Martha",
            "Mary", "Miriam", "Naomi", "Olivia", "Phoebe", "Rachel", "Rebecca", "Ruth", "Sarah", "Sophia",
        };

        private static readonly string[] LastNames =
        {
            "Adams", "Baker", "Bennett", "Brooks", "Campbell", "Carter", "Clark", "Collins", "Cooper", "Davis",
            "Evans", "Fisher", "Foster", "Graham", "Hall", "Harris", "Hughes", "Jenkins", "Kelly", "Lewis",
            "Marshall", "Miller", "Mitchell", "Morgan", "Murphy", "Parker", "Reed", "Russell", "Turner", "Walker",
        };

        private readonly Random random = new Random();

        public string GenerateRandomMaleFirstName() => Pick(MaleFirstNames);

        public string GenerateRandomFemaleFirstName() => Pick(FemaleFirstNames);

        public string GenerateRandomLastName() => Pick(LastNames);

        public string GenerateRandomMaleFirstAndLastName() => GenerateRandomMaleFirstName() + " " + GenerateRandomLastName();

        /// <summary>A male or female first name, chosen at random, and a last name.</summary>
        public string GenerateRandomFirstAndLastName() =>
            (random.Next(2) == 0 ? GenerateRandomMaleFirstName() : GenerateRandomFemaleFirstName()) + " " + GenerateRandomLastName();

        private string Pick(string[] names) => names[random.Next(names.Length)];
    }
}
