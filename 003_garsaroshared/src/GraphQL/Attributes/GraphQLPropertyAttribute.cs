using System;

namespace garsaro.shared.GraphQL.Attributes
{
    [Flags]
    public enum GraphQLPropertyFlags
    {
        None = 0x0,
        CommandRequestInput = 0x1
    }

    /// How a property is shown in the GraphQL schema.
    [AttributeUsage(AttributeTargets.Property)]
    public class GraphQLPropertyAttribute : Attribute
    {
        public bool Visible { get; }
        public GraphQLPropertyFlags Flags { get; }
        public bool Nullable { get; }

        public GraphQLPropertyAttribute(bool visible, GraphQLPropertyFlags flags, bool nullable)
        {
            Visible = visible;
            Flags = flags;
            Nullable = nullable;
        }
    }
}
