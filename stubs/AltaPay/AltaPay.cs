// Stand-in for the AltaPay payment gateway client (AltaPay.Service: IMerchantApi, MerchantApi and its request/result types): every capture, release, refund and payment request answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AltaPay.Service
{
    public enum AuthType
    {
        payment
    }

    public enum FraudService
    {
        NoFraudServiceCheck
    }

    public class Currency
    {
        private Currency(string shortName)
        {
            ShortName = shortName;
        }

        /// <summary>ISO 4217 letter code, e.g. "DKK".</summary>
        public string ShortName { get; }

        public static Currency FromString(string currency)
        {
            if (string.IsNullOrWhiteSpace(currency))
                throw new ArgumentException("A currency code is required.", nameof(currency));
            return new Currency(currency.Trim().ToUpperInvariant());
        }

        public override string ToString() => ShortName;
    }

    public class Amount
    {
        private Amount(decimal value, Currency currency)
        {
            Value = value;
            Currency = currency;
        }

        public decimal Value { get; }
        public Currency Currency { get; }

        public static Amount Get(decimal amount, Currency currency) => new Amount(amount, currency);

        public static Amount Get(double amount, Currency currency) => new Amount((decimal)amount, currency);

        public override string ToString() => Value.ToString("0.00", CultureInfo.InvariantCulture) + " " + Currency;
    }

    public class CaptureRequest
    {
        public string PaymentId { get; set; }
        public Amount Amount { get; set; }
    }

    public class ReleaseRequest
    {
        public string PaymentId { get; set; }
    }

    public class RefundRequest
    {
        public string PaymentId { get; set; }
        public Amount Amount { get; set; }
    }

    public class PaymentRequestConfig
    {
        public string CallbackFormUrl { get; set; }
        public string CallbackOkUrl { get; set; }
        public string CallbackFailUrl { get; set; }
        public string CallbackOpenUrl { get; set; }
        public string CallbackNotificationUrl { get; set; }
    }

    public class PaymentRequestRequest
    {
        public string Terminal { get; set; }
        public string ShopOrderId { get; set; }
        public Amount Amount { get; set; }
        public AuthType Type { get; set; }
        public FraudService FraudService { get; set; }
        public PaymentRequestConfig Config { get; set; }
        public string CustomerCreatedDate { get; set; }
        public string Cookie { get; set; }
        public string CreditCardToken { get; set; }
        public string Language { get; set; }
        public IDictionary<string, string> PaymentInfos { get; } = new Dictionary<string, string>();
    }

    /// <summary>The state of one payment as the gateway reports it.</summary>
    public class Payment
    {
        public string PaymentId { get; set; }
        public string ShopOrderId { get; set; }
        /// <summary>e.g. "declined", "captured", "released", "refunded".</summary>
        public string TransactionStatus { get; set; }
        public double ReservedAmount { get; set; }
        public double CapturedAmount { get; set; }
        public double RefundedAmount { get; set; }
    }

    public class PaymentResult
    {
        /// <summary>Null on success; the reason otherwise.</summary>
        public string ResultMessage { get; set; }
        /// <summary>Null on success; the reason for the merchant otherwise.</summary>
        public string ResultMerchantMessage { get; set; }
        public Payment Payment { get; set; }
    }

    public class PaymentRequestResult
    {
        /// <summary>Null on success; the reason otherwise.</summary>
        public string ResultMessage { get; set; }
        public string ResultMerchantMessage { get; set; }
        public string PaymentRequestId { get; set; }
        /// <summary>The payment window's address; null when the request was not accepted.</summary>
        public string Url { get; set; }
    }

    public interface IMerchantApi
    {
        PaymentResult Capture(CaptureRequest request);
        PaymentResult Release(ReleaseRequest request);
        PaymentResult Refund(RefundRequest request);
        PaymentRequestResult CreatePaymentRequest(PaymentRequestRequest request);
    }

    /// <summary>
    /// The gateway client. No payment gateway is reached: every call answers declined (unpaid).
    /// Only a test may flip <see cref="ApproveForTests"/> to get approved answers.
    /// </summary>
    public class MerchantApi : IMerchantApi
    {
        /// <summary>Set only by tests; nothing in the program, config or start sets it.</summary>
        public static bool ApproveForTests { get; set; }

        private readonly string _gatewayUrl;

        /// <summary>
        /// This stub ignores the username and password, unlike the AltaPay client, which uses them
        /// to sign in to the gateway; it keeps only the URL.
        /// </summary>
        public MerchantApi(string gatewayUrl, string username, string password)
        {
            _gatewayUrl = gatewayUrl ?? string.Empty;
        }

        /// <summary>
        /// No request reaches a gateway here. Unless ApproveForTests is set, capture, release and
        /// refund answer declined with a reason, whereas the AltaPay client sends each request to
        /// the gateway and returns its answer.
        /// </summary>
        public PaymentResult Capture(CaptureRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (!ApproveForTests)
                return Declined(request.PaymentId, "capture");
            double amount = request.Amount == null ? 0 : (double)request.Amount.Value;
            return Approved(new Payment
            {
                PaymentId = request.PaymentId,
                TransactionStatus = "captured",
                ReservedAmount = amount,
                CapturedAmount = amount
            });
        }

        public PaymentResult Release(ReleaseRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (!ApproveForTests)
                return Declined(request.PaymentId, "release");
            return Approved(new Payment { PaymentId = request.PaymentId, TransactionStatus = "released" });
        }

        public PaymentResult Refund(RefundRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (!ApproveForTests)
                return Declined(request.PaymentId, "refund");
            double amount = request.Amount == null ? 0 : (double)request.Amount.Value;
            return Approved(new Payment
            {
                PaymentId = request.PaymentId,
                TransactionStatus = "refunded",
                CapturedAmount = amount,
                RefundedAmount = amount
            });
        }

        /// <summary>
        /// When ApproveForTests is set, this stub makes up a GUID as the ID and builds the Url from
        /// the gateway URL, where the AltaPay client gets both from the gateway.
        /// </summary>
        public PaymentRequestResult CreatePaymentRequest(PaymentRequestRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (!ApproveForTests)
            {
                const string reason = "Payment request declined: no payment gateway is connected.";
                return new PaymentRequestResult { ResultMessage = reason, ResultMerchantMessage = reason };
            }
            string id = Guid.NewGuid().ToString("N");
            return new PaymentRequestResult
            {
                PaymentRequestId = id,
                Url = _gatewayUrl.TrimEnd('/') + "/paymentwindow/" + id
            };
        }

        private static PaymentResult Declined(string paymentId, string action)
        {
            string reason = "The " + action + " was declined: no payment gateway is connected, payment " + (paymentId ?? "(none)") + " is unpaid.";
            return new PaymentResult
            {
                ResultMessage = reason,
                ResultMerchantMessage = reason,
                Payment = new Payment { PaymentId = paymentId, TransactionStatus = "declined" }
            };
        }

        private static PaymentResult Approved(Payment payment) => new PaymentResult { Payment = payment };
    }
}

// Namespaces of the AltaPay client libraries that some files name in a using line only; nothing in them is called.
namespace AltaPay.Util { }
namespace AltaPayAPIDotNet.Models { }
namespace AltaPayApi { }
namespace AltaPayApi.Api { }
namespace AltaPayApi.Model { }
namespace AltaPayApi.Authentication { }
namespace AltaPayApi.Types { }
namespace AltaPayApi.Types.Serializable { }
namespace AltaPayApi.ResponseTypes { }
