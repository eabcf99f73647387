/*
 * Builds each endpoint's path and query string from its arguments and hands it to HttpHelper,
 * which adds the base address and the sign-in token. Guid and bool values go straight into the
 * text, decimals are formatted with the invariant culture, and typed free text goes through Text.
 * Most order calls return the updated OrderModel; the version check, login, opening or closing a
 * period, and voiding an order instead return the raw envelope.
 */
using Api.Models;

using Draveza.ClassLib;

using static System.FormattableString;

namespace POS.Helpers;

/// <summary>
/// Every back-end call the client makes, each through HttpHelper. The typed calls throw with the
/// server's message on a refusal; those that return the ResponseModel leave Success to the caller.
/// </summary>
public static class EndPoints
{
    /// <summary>
    /// Makes text fit for a query value, so a note of "a&amp;b" is sent as a%26b and cannot start a
    /// new parameter; a null becomes an empty value.
    /// </summary>
    private static string Text(string value) => Uri.EscapeDataString(value ?? "");

    public static Task<ResponseModel> AuthenticationCheckAppVersion() => HttpHelper.Get("Authentication/CheckAppVersion");

    /// <summary>
    /// The uid and password travel in the JSON body, not the query. This user login runs after
    /// HttpHelper's own sign-in, and its Data holds User and Privilege, which UserViewModel reads.
    /// </summary>
    public static Task<ResponseModel> UserLogin(string lang, string uid, string password) => HttpHelper.Post($"User/Login?lang={lang}", new { Uid = uid, Password = password });

    /// <summary>
    /// A success that carries no Data gives null here rather than an error.
    /// </summary>
    public static Task<PeriodModel> PeriodGetLastOpened(string lang, Guid userId) => HttpHelper.Get<PeriodModel>($"Period/GetLastOpened?lang={lang}&userId={userId}");

    public static Task<ResponseModel> PeriodOpen(string lang, Guid userId) => HttpHelper.Post($"Period/Open?lang={lang}&userId={userId}");

    public static Task<ResponseModel> PeriodClose(string lang, Guid userId) => HttpHelper.Post($"Period/Close?lang={lang}&userId={userId}");

    public static Task<List<BoardModel>> BoardGetByUserId(string lang, Guid userId) => HttpHelper.Get<List<BoardModel>>($"Board/GetByUserId?lang={lang}&userId={userId}");

    public static Task<BoardModel> BoardGetById(string lang, Guid id) => HttpHelper.Get<BoardModel>($"Board/GetById?lang={lang}&id={id}");

    public static Task<List<ProductModel>> ProductGetByUserId(string lang, Guid userId) => HttpHelper.Get<List<ProductModel>>($"Product/GetByUserId?lang={lang}&userId={userId}");

    public static Task<BulkProductModel> ProductGetBulkInfo(string lang, Guid productId) => HttpHelper.Get<BulkProductModel>($"Product/GetBulkInfo?lang={lang}&productId={productId}");

    public static Task<List<AccountModel>> AccountGetAll(string lang, Guid userId) => HttpHelper.Get<List<AccountModel>>($"Account/GetAll?lang={lang}&userId={userId}");

    /// <summary>
    /// The account goes as the JSON body and the answer is read back as an AccountModel.
    /// </summary>
    public static Task<AccountModel> AccountAdd(string lang, Guid userId, AccountModel account) => HttpHelper.Post<AccountModel>($"Account/Add?lang={lang}&userId={userId}", account);

    public static Task<AddressModel> AddressAdd(string lang, AddressModel address) => HttpHelper.Post<AddressModel>($"Address/Add?lang={lang}", address);

    public static Task<List<DriverModel>> DriverGetAll(string lang, Guid userId) => HttpHelper.Get<List<DriverModel>>($"Driver/GetAll?lang={lang}&userId={userId}");

    public static Task<List<JournalModel>> JournalGetByUserId(string lang, Guid userId) => HttpHelper.Get<List<JournalModel>>($"Journal/GetByUserId?lang={lang}&userId={userId}");

    public static Task<OrderModel> OrderGetById(string lang, Guid id) => HttpHelper.Get<OrderModel>($"Order/GetById?lang={lang}&id={id}");

    public static Task<List<OrderModel>> OrderGetByUserId(string lang, Guid userId) => HttpHelper.Get<List<OrderModel>>($"Order/GetByUserId?lang={lang}&userId={userId}");

    public static Task<List<OrderModel>> OrderGetCurrentOnline(string lang, Guid userId) => HttpHelper.Get<List<OrderModel>>($"Order/GetCurrentOnline?lang={lang}&userId={userId}");

    public static Task<OrderModel> OrderAdd(string lang, Guid userId, Guid boardId) => HttpHelper.Post<OrderModel>($"Order/Add?lang={lang}&userId={userId}&boardId={boardId}");

    /// <summary>
    /// Adds by product id, not unit id; the whole order comes back.
    /// </summary>
    public static Task<OrderModel> OrderProductAdd(string lang, Guid orderId, Guid productId) => HttpHelper.Post<OrderModel>($"OrderProduct/Add?lang={lang}&orderId={orderId}&productId={productId}");

    /// <summary>
    /// Sends the whole line: its size, price, quantity, discount, note and additions.
    /// </summary>
    public static Task<OrderModel> OrderProductUpdate(string lang, OrderProductModel orderProduct) => HttpHelper.Post<OrderModel>($"OrderProduct/Update?lang={lang}", orderProduct);

    public static Task<OrderModel> OrderProductDelete(string lang, Guid id) => HttpHelper.Post<OrderModel>($"OrderProduct/Delete?lang={lang}&id={id}");

    public static Task<OrderModel> OrderProductDeleteAll(string lang, Guid orderId) => HttpHelper.Post<OrderModel>($"OrderProduct/DeleteAll?lang={lang}&orderId={orderId}");

    /// <summary>
    /// The cash flag is written as True or False, for example cash=True.
    /// </summary>
    public static Task<OrderModel> OrderSettle(string lang, Guid id, bool cash) => HttpHelper.Post<OrderModel>($"Order/Settle?lang={lang}&id={id}&cash={cash}");

    /// <summary>
    /// Invariant keeps the decimal point a dot whatever the Windows culture; without it 12.5 could
    /// be sent as 12,5 on a system that uses a comma.
    /// </summary>
    public static Task<OrderModel> OrderAddPayment(string lang, Guid id, decimal cash, decimal card) => HttpHelper.Post<OrderModel>(Invariant($"Order/AddPayment?lang={lang}&id={id}&cash={cash}&card={card}"));

    /// <summary>
    /// Also formatted invariantly, so an amount of 7.25 is sent as amount=7.25.
    /// </summary>
    public static Task<OrderModel> OrderAddJournalEntry(string lang, Guid id, Guid journalId, decimal amount) => HttpHelper.Post<OrderModel>(Invariant($"Order/AddJournalEntry?lang={lang}&id={id}&journalId={journalId}&amount={amount}"));

    public static Task<OrderModel> OrderCustomerSettle(string lang, Guid id) => HttpHelper.Post<OrderModel>($"Order/CustomerSettle?lang={lang}&id={id}");

    public static Task<OrderModel> OrderCustomerPoint(string lang, Guid id) => HttpHelper.Post<OrderModel>($"Order/CustomerPoint?lang={lang}&id={id}");

    /// <summary>
    /// The coupon code is typed text, so it goes through Text before joining the query.
    /// </summary>
    public static Task<OrderModel> OrderAddCoupon(string lang, Guid id, string code) => HttpHelper.Post<OrderModel>($"Order/AddCoupon?lang={lang}&id={id}&code={Text(code)}");

    /// <summary>
    /// A percentage of 10.5 is sent as per=10.5 under the invariant culture.
    /// </summary>
    public static Task<OrderModel> OrderAddDiscountPer(string lang, Guid id, decimal per) => HttpHelper.Post<OrderModel>(Invariant($"Order/AddDiscountPer?lang={lang}&id={id}&per={per}"));

    public static Task<OrderModel> OrderChangeBoard(string lang, Guid id, Guid boardId) => HttpHelper.Post<OrderModel>($"Order/ChangeBoard?lang={lang}&id={id}&boardId={boardId}");

    public static Task<OrderModel> OrderMergeBoard(string lang, Guid id, Guid boardId) => HttpHelper.Post<OrderModel>($"Order/MergeBoard?lang={lang}&id={id}&boardId={boardId}");

    public static Task<OrderModel> OrderSplitBoard(string lang, Guid id) => HttpHelper.Post<OrderModel>($"Order/SplitBoard?lang={lang}&id={id}");

    /// <summary>
    /// A null address takes the order back to a local one.
    /// </summary>
    public static Task<OrderModel> OrderAddAddress(string lang, Guid id, Guid? addressId) => HttpHelper.Post<OrderModel>($"Order/AddAddress?lang={lang}&id={id}&addressId={addressId}");

    /// <summary>
    /// As with the address, a null driver is sent as an empty driverId value.
    /// </summary>
    public static Task<OrderModel> OrderAddDriver(string lang, Guid id, Guid? driverId) => HttpHelper.Post<OrderModel>($"Order/AddDriver?lang={lang}&id={id}&driverId={driverId}");

    /// <summary>
    /// The note goes through Text, so a null note is sent as an empty one.
    /// </summary>
    public static Task<OrderModel> OrderAddNote(string lang, Guid id, string note) => HttpHelper.Post<OrderModel>($"Order/AddNote?lang={lang}&id={id}&note={Text(note)}");

    /// <summary>
    /// The bool is written as True or False; leaving kitchen out sends kitchen=False.
    /// </summary>
    public static Task<OrderModel> OrderPrint(string lang, Guid id, bool kitchen = false) => HttpHelper.Post<OrderModel>($"Order/Print?lang={lang}&id={id}&kitchen={kitchen}");

    /// <summary>
    /// Returns the raw envelope, so a refused void does not throw and the caller must check
    /// Success.
    /// </summary>
    public static Task<ResponseModel> OrderVoid(string lang, Guid id) => HttpHelper.Post($"Order/Void?lang={lang}&id={id}");

    /// <summary>
    /// Needs the user id as well as the order id, unlike most order calls.
    /// </summary>
    public static Task<OrderModel> OrderSubmit(string lang, Guid userId, Guid id) => HttpHelper.Post<OrderModel>($"Order/Submit?lang={lang}&userId={userId}&id={id}");

    /// <summary>
    /// Closes an online order, with a code and a text for the reason.
    /// </summary>
    public static Task<OrderModel> OrderClose(string lang, Guid id, (int Code, string Text) reason) => HttpHelper.Post<OrderModel>($"Order/Close?lang={lang}&id={id}&code={reason.Code}&text={Text(reason.Text)}");

    public static Task<OrderModel> OrderCancel(string lang, Guid id) => HttpHelper.Post<OrderModel>($"Order/Cancel?lang={lang}&id={id}");
}
