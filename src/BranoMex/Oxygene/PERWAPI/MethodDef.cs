namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>A method definition of a class</summary>
    public class MethodDef
    {
        private Namespace declaringClass;
        private string name;

        /// <summary>Creates a method definition</summary>
        /// <param name="declaringClass">The class that declares the method</param>
        /// <param name="name">The name of the method</param>
        public MethodDef(Namespace declaringClass, string name)
        {
            this.declaringClass = declaringClass;
            this.name = name;
        }

        /// <summary>Gets the class that declares the method</summary>
        public Namespace DeclaringClass()
        {
            return declaringClass;
        }

        /// <summary>Gets the name of the method</summary>
        public string Name
        {
            get
            {
                return name;
            }
        }
    }
}
