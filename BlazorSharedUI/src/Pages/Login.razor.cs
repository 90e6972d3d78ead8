/*
 * Renders a full-screen sign-in card with a login field and a password field that are two-way
 * bound to user and pass. Pressing the button compares both values with the Login:User and
 * Login:Password configuration entries. On a match the browser does a full page load of dashboard;
 * otherwise the handler waits half a second and empties both fields.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Threading;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/login")]
    public class Login : ComponentBase
    {
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Inject] private IStringLocalizer<Login> Loc { get; set; }

        [Inject] private NavigationManager Nav { get; set; }

        [Inject] private IConfiguration Configuration { get; set; }

        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<Login>();

        /// <summary>
        /// Both start empty, are written by the onchange binders below and are reset by
        /// ClearFields.
        /// </summary>
        protected string user { get; set; } = "";
        protected string pass { get; set; } = "";

        /// <summary>
        /// The account that signs in, from the settings (Login:User and Login:Password).
        /// </summary>
        private string validUser => Configuration["Login:User"];
        /// <summary>
        /// Read from Configuration on every access, so each sign-in attempt sees the current
        /// settings.
        /// </summary>
        private string validPass => Configuration["Login:Password"];

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "login-bg bg-melnelix-primary");
            // Static header with the white logo, inserted as raw markup.
            builder.AddMarkupContent(2, "<div class=\"pt-4\"><div class style=\"height:4rem;\"><img src=\"../Melnelix-white.svg\" alt=\"Melnelix Logo\" class=\"img-fluid h-100 w-100\"></div></div>\r\n    ");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "w-100 d-flex justify-content-center mt-3");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card card-size-large radius-16 shadow m-3");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "p-5");

            builder.OpenElement(9, "h1");
            builder.AddContent(10, Loc["Sign in"]);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n                ");

            builder.OpenElement(12, "p");
            builder.AddAttribute(13, "class", "exo-400 text-melnelix-grey mb-3");
            builder.AddContent(14, Loc["Sign in to access"]);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n                ");

            // Credential inputs
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "form-group my-5");

            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "placeholder", Loc["Login"]);
            builder.AddAttribute(20, "type", "text");
            builder.AddAttribute(21, "class", "form-control radius-8 mt-2");
            // The value, onchange binder and SetUpdatesAttributeName together form two-way
            // binding: user is rendered into the box and updated when the browser fires change,
            // which happens on commit or blur rather than on each keystroke.
            builder.AddAttribute(22, "value", BindConverter.FormatValue(user));
            builder.AddAttribute(23, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => user = value, user));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n                    ");

            builder.OpenElement(25, "input");
            builder.AddAttribute(26, "placeholder", Loc["Password"]);
            builder.AddAttribute(27, "type", "password");
            builder.AddAttribute(28, "class", "form-control radius-8 mt-2");
            // Same binding as the login box, but for pass in a password-type input.
            builder.AddAttribute(29, "value", BindConverter.FormatValue(pass));
            builder.AddAttribute(30, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => pass = value, pass));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n                ");

            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "class", "exo-700 btn btn-melnelix-primary");
            // SignInClicked is synchronous; because this is an EventCallback on the page, the page
            // re-renders after it returns.
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignInClicked));
            builder.AddContent(35, Loc["Sign in"]);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(36, "\r\n\r\n");
            // Inline style that makes login-bg fill the viewport with a gradient background.
            builder.AddMarkupContent(37, "<style>\r\n    .login-bg {\r\n        height: 100vh;\r\n        width: 100vw;\r\n        background: linear-gradient(95.59deg, #002449, #0F242E);\r\n    }\r\n</style>");
        }

        protected void SignInClicked()
        {

            // Both values must match for the navigation branch; any mismatch takes the
            // delay-and-clear path.
            if (InfoIsValid())
            {
                // forceLoad makes the browser load dashboard, relative to the base URI, as a new
                // page rather than routing inside the app.
                Nav.NavigateTo("dashboard", forceLoad: true);
            }
            else
            {
                // Blocks the handling thread for 500 ms before the fields are cleared.
                Thread.Sleep(500);
                ClearFields();
            }


        }
        protected bool InfoIsValid()
        {
            // C# string == is an exact, case-sensitive ordinal comparison, so "Admin" does not
            // match "admin".
            return user == validUser && pass == validPass;
        }
        protected void ClearFields()
        {
            // The re-render after the click handler then shows both inputs empty.
            user = "";
            pass = "";
        }
    }
}
