/*
 * Three genders; Unknown comes first, so it is the enum's default value.
 */
namespace RaldeRa
{
	public enum Gender
	{
		Unknown,
		Male,
		Female,
	}
}
