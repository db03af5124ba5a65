/*
 * Names the yes/no dialog kinds; it adds Question to the confirmation kinds.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public enum YesNoQuestionDialogType
    {
        Error,
        Warning,
        Info,
        Success,
        Question,
    }
}
