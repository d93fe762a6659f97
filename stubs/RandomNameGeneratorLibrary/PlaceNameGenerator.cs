// Stand-in for the RandomNameGeneratorLibrary library: random place names built from small built-in word lists.
using System;

namespace RandomNameGeneratorLibrary
{
    public class PlaceNameGenerator
    {
        private static readonly string[] Starts =
        {
            "Ash", "Bay", "Birch", "Brook", "Cedar", "Clear", "Elm", "Fair", "Glen", "Green",
            "Hazel", "High", "Lake", "Maple", "Mill", "North", "Oak", "Pine", "Red", "Stone",
        };

        private static readonly string[] Ends =
        {
            "bridge", "brook", "bury", "dale", "field", "ford", "haven", "hill", "mont", "port",
            "ridge", "side", "ton", "vale", "view", "ville", "water", "wood",
        };

        private readonly Random random = new Random();

        /// <summary>A start and an end joined into one word, such as "Oakfield".</summary>
        public string GenerateRandomPlaceName() => Starts[random.Next(Starts.Length)] + Ends[random.Next(Ends.Length)];
    }
}
