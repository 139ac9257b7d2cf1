using System;

namespace DraviRia
{
    /// <summary>
    /// What a visitor's value stack holds for a named member: the name and the value it has now.
    /// </summary>
    public class MemberDescriptor
    {
        public MemberDescriptor(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>A field of the form (this.name).</summary>
    public class FieldDescriptor : MemberDescriptor
    {
        public FieldDescriptor(string name, object value) : base(name, value) { }
    }

    /// <summary>A local variable of the method.</summary>
    public class LocalVarDescriptor : MemberDescriptor
    {
        public LocalVarDescriptor(string name, object value) : base(name, value) { }
    }

    /// <summary>The form itself.</summary>
    public class ThisDescriptor : MemberDescriptor
    {
        public ThisDescriptor(string name, object value) : base(name, value) { }
    }

    /// <summary>
    /// A member of a control (name.FieldName, e.g. button1.Controls); Value is the control.
    /// </summary>
    public class MemberFieldDescriptor : MemberDescriptor
    {
        public MemberFieldDescriptor(string name, string fieldName, object value) : base(name, value)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }
    }

    /// <summary>
    /// A value that could not be produced; Reason says why.
    /// </summary>
    public class InvalidObject
    {
        public InvalidObject(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }

    /// <summary>
    /// A decompiled statement that cannot be evaluated; Reason is reported to the user.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string reason) : base(reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }

    /// <summary>
    /// An expression that cannot be evaluated. IsError: whether this counts as an error (false:
    /// the expression is only skipped).
    /// </summary>
    public class NonEvaluatableExpressionException : ParserException
    {
        public NonEvaluatableExpressionException(string reason, bool isError) : base(reason)
        {
            IsError = isError;
        }

        public bool IsError { get; private set; }
    }

    /// <summary>
    /// A construct found at a place of the code where the parser does not expect it.
    /// </summary>
    public class ForbiddenLocationException : ParserException
    {
        public ForbiddenLocationException(string reason) : base(reason) { }
    }
}
