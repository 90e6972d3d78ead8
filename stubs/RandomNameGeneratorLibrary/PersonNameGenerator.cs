// Stand-in for the NuGet package RandomNameGeneratorLibrary (not served here): the person-name
// generator that Domain's debug seed (SeedDatabase) calls, with only the members it uses.
namespace RandomNameGeneratorLibrary
{
    /// <summary>
    /// Picks first and last names at random from built-in lists.
    /// </summary>
    public class PersonNameGenerator
    {
        private static readonly string[] FirstNames =
        {
            "James", "Mary", "John", "Patricia", "Robert", "Jennifer", "Michael", "Linda", "William", "Elizabeth",
            "David", "Barbara", "Richard", "Susan", "Joseph", "Jessica", "Thomas", "Sarah", "Charles", "Karen",
            "Daniel", "Nancy", "Matthew", "Lisa", "Anthony", "Margaret", "Mark", "Sandra", "Steven", "Ashley"
        };

        private static readonly string[] LastNames =
        {
            "Smith", "Johnson", "Williams", "Brown", "Jones", "Garcia", "Miller", "Davis", "Rodriguez", "Martinez",
            "Hernandez", "Lopez", "Gonzalez", "Wilson", "Anderson", "Thomas", "Taylor", "Moore", "Jackson", "Martin",
            "Lee", "Perez", "Thompson", "White", "Harris", "Sanchez", "Clark", "Ramirez", "Lewis", "Robinson"
        };

        private readonly Random _random;

        public PersonNameGenerator() : this(new Random())
        {
        }

        public PersonNameGenerator(Random random)
        {
            _random = random;
        }

        public string GenerateRandomFirstName()
        {
            return FirstNames[_random.Next(FirstNames.Length)];
        }

        public string GenerateRandomLastName()
        {
            return LastNames[_random.Next(LastNames.Length)];
        }
    }
}
