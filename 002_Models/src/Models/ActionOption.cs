/*
 * Action codes that can be attached to a record; the lowercase members are aliases with the same
 * values as Insert, Update and Delete.
 */
namespace Models
{
    public enum ActionOptions
    {
        NoChange = 0,
        Insert = 1,
        Update = 2,
        Delete = 3,
        insert = Insert,
        update = Update,
        delete = Delete,
        Create = 4,
        Add = 5,
        CreateOrUpdate = 6,
        Place = 7,
        None = 8,
        Inserted = 9
    }
}
