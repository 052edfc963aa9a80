/*
 * Declares station status checks, activation by code, and confirming or rejecting an activation.
 */
namespace GaldeNix.Facade
{
  public interface IStationFacade
  {
    Model.ResponseModel CheckStationStatus();

    Model.ResponseModel ActivateStation(string activationCode);

    Model.ResponseModel ActivationConfirm(bool activate,string rejectMessage);
  }
}
