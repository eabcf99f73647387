/*
 * Looks up the page that goes with a navigation key.
 */
using System.Windows.Controls;

namespace POS.Contracts.Services;

public interface IPageService
{
    Page GetPage(string key);
}
