/*
 * Checks the error-code table after writing RepositoryDirectory as the installer does: NOT_FOUND
 * comes back with its code and description, and a code outside the enum's named values gives null.
 */
using Xunit;

namespace utils.Tests
{
    public class ErrorCodeDAOTests
    {
        [Fact]
        public void GetErrorCodeGivesTheDescriptionFromTheTableAndNullForACodeNotInIt()
        {
            Installer.SetRepositoryDirectory();
            ErrorCodeDAO dao = ErrorCodeDAO.getDAO();

            Error notFound = dao.getErrorCode(Error.ErrorCode.NOT_FOUND);
            Assert.Equal(Error.ErrorCode.NOT_FOUND, notFound.ECode);
            Assert.Equal("The requested item was not found.", notFound.ErrorDescription);
            Assert.Null(dao.getErrorCode((Error.ErrorCode)999));
        }
    }
}
