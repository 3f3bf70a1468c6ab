/*
 * Builds a fixed ladder of eight grades, each covering a points range and the plane category
 * letters allowed at that level. The constructor fills Grades in ascending order, so each grade's
 * Id equals its list index. Each EndPoints equals the next grade's StartPoints, which leaves no
 * gap between ranges.
 */
namespace WCoreWS.Models;

public class CGrades
{
    public List<Grade> Grades { get; set; }

    /// <summary>
    /// Every instance builds its own list, so changes to one CGrades do not reach another.
    /// </summary>
    public CGrades()
    {
        Grades = new List<Grade>();
        Grades.Add(
            new Grade
            {
                Id = 0,
                Libelle = "Pilote stagiaire",
                StartPoints = 0,
                EndPoints = 10000,
                PlaneCategories = "A".ToCharArray()
            }
        );
        Grades.Add(
            new Grade
            {
                Id = 1,
                Libelle = "Pilote confirmé",
                StartPoints = 10000,
                EndPoints = 30000,
                PlaneCategories = "AB".ToCharArray()
            }
        );
        // Example: 45000 points lies between 30000 and 70000, so it falls in this grade, Id 2.
        Grades.Add(
            new Grade
            {
                Id = 2,
                Libelle = "CDT de bord stagiaire",
                StartPoints = 30000,
                EndPoints = 70000,
                PlaneCategories = "AB".ToCharArray()
            }
        );
        Grades.Add(
            new Grade
            {
                Id = 3,
                Libelle = "CDT de bord confirmé",
                StartPoints = 70000,
                EndPoints = 150000,
                PlaneCategories = "ABC".ToCharArray()
            }
        );
        Grades.Add(
            new Grade
            {
                Id = 4,
                Libelle = "Chef de secteur",
                StartPoints = 150000,
                EndPoints = 310000,
                PlaneCategories = "ABC".ToCharArray()
            }
        );
        Grades.Add(
            new Grade
            {
                Id = 5,
                Libelle = "Chef pilote",
                StartPoints = 310000,
                EndPoints = 650000,
                PlaneCategories = "ABC".ToCharArray()
            }
        );
        Grades.Add(
            new Grade
            {
                Id = 6,
                Libelle = "Vétéran",
                StartPoints = 650000,
                EndPoints = 3000000,
                PlaneCategories = "ABC".ToCharArray()
            }
        );
        // Int64.MaxValue as EndPoints leaves the top grade with no practical upper bound.
        Grades.Add(
            new Grade
            {
                Id = 7,
                Libelle = "Retraité",
                StartPoints = 3000000,
                EndPoints = Int64.MaxValue,
                PlaneCategories = "ABC".ToCharArray()
            }
        );
    }
}

/// <summary>
/// One rung of the ladder, bounded by StartPoints and EndPoints. PlaneCategories holds one char per
/// allowed letter, so "AB" becomes the two elements 'A' and 'B'.
/// </summary>
public class Grade
{
    public int Id { get; set; }
    public string? Libelle { get; set; }

    public long StartPoints { get; set; }

    public long EndPoints { get; set; }

    public char[] PlaneCategories { get; set; }
}
