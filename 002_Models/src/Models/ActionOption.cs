namespace Models
{
    public enum ActionOptions
    {
        NoChange = 0,
        Insert = 1,
        Update = 2,
        Delete = 3
    }
}
