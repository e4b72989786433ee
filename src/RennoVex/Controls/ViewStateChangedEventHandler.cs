/*
 * Handler signature taking the sender and the view-state change arguments.
 */
namespace RennoVex.Controls
{
    public delegate void ViewStateChangedEventHandler(object sender, ViewStateChangedEventArgs e);
}
