/*
 * Source selection switches, with a reset for the three project-related ones.
 */
namespace VelnoBex.Interfaces
{
    public interface ITranslationOptions
    {
        bool CommonGlossaries { get; set; }
        bool ProjectGlossaries { get; set; }
        bool CurrentProject { get; set; }
        bool OtherProjects { get; set; }

        void ResetProjectOptions();   
    }
}
