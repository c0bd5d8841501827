/*
 * Controller contract for positioned models: each controller can be linked to a parent controller,
 * so controllers chain upward, and exposes get/set pairs for X, Y, W and H as IDimension values.
 */
using GTL_commons_Interfaces;
using GTL_gtl_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPositionedModelController : IBIRDModelController, IEventDispatcher
    {
		IPositionedModelController getParent();
		void setParent(IPositionedModelController parent);
		IDimension getX();
		void setX(IDimension x);
		IDimension getY();
		void setY(IDimension y);
		IDimension getW();
		void setW(IDimension w);
		IDimension getH();
		void setH(IDimension h);
    }
}
