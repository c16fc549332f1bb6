namespace garsaro.shared
{
    public enum TagType
    {
        Manual = 0,
        Beacon = 1,
        Mobile = 2,
        Gate = 3,
        Tracker = 4,
        Computed = 5,
        Multitag = 6
    }
}
