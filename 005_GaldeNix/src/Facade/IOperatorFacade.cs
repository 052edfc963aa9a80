/*
 * Declares operator login with email and password, and logout, each returning a response model.
 */
namespace GaldeNix.Facade
{
  public interface IOperatorFacade
  {
    Model.ResponseModel Login(string email, string password);

    Model.ResponseModel Logout();
  }
}
