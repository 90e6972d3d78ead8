/*
 * Draws page navigation for a list whose current page is held by the parent. Reading CurPage calls
 * GetCurrentPage, and assigning it fires OnPageChange without awaiting, so a new page appears only
 * after the parent updates its own state. BuildRenderTree renders a previous button, up to five
 * numbered page links around the current page, and a next button. Clicks go through PrevPage,
 * ShowPage and NextPage, which change the page only by assigning CurPage. Pages are numbered from
 * 1, and page p exists while (p - 1) * itemPerPage is below TableCount.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class PaginationTable : ComponentBase
    {
        [Parameter]
        public int itemPerPage { get; set; }

        [Parameter]
        public int TableCount { get; set; }

        [Parameter]
        public EventCallback<int> OnPageChange { get; set; }
        [Parameter]
        public Func<int> GetCurrentPage { get; set; }

        /// <summary>
        /// Both the getter and the setter need GetCurrentPage and OnPageChange to be supplied.
        /// CurPage++ reads the parent's value and sends that value plus one.
        /// </summary>
        public int CurPage
        {
            get { return GetCurrentPage.Invoke(); }
            set { OnPageChange.InvokeAsync(value); }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            const string plainStyle = "border-color: #E8E8E8; background-color: #fff; margin-left:5px; border-width:2px";

            builder.OpenElement(0, "div");

            builder.OpenElement(1, "input");
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "class", "exo-50 btn");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
            builder.AddAttribute(5, "disabled", IsButtonDisabled(ButtonType.previous.ToString()));
            builder.AddAttribute(6, "style", plainStyle);
            builder.AddAttribute(7, "value", "<");
            builder.AddAttribute(8, "id", "next");
            builder.CloseElement();

            // With 10 items per page and a TableCount of 25, current page 3 gives the window 1 to
            // 5. Pages 4 and 5 are skipped because 30 and 40 are not below 25, which leaves 1, 2
            // and 3.
            for (int page = CurPage - 2; page <= CurPage + 2; page++)
            {
                if (page <= 0 || (page - 1) * itemPerPage >= TableCount)
                    continue;

                // Copied because the for-loop variable is shared across iterations; each click
                // lambda must capture its own page number.
                int showPage = page;
                bool isCurrent = page == CurPage;

                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "exo-50 btn");
                builder.AddAttribute(11, "style", isCurrent
                    ? "font-weight:bold; cursor:pointer; color: #fff; border-color: #002449B2; background-color: #002449B2; margin-left:5px; border-width:2px"
                    : "cursor:pointer; " + plainStyle);
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPage(showPage)));
                builder.AddAttribute(13, "type", "button");
                builder.AddContent(14, page);
                builder.CloseElement();
            }

            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "type", "button");
            builder.AddAttribute(17, "class", "exo-50 btn");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddAttribute(19, "disabled", IsButtonDisabled(ButtonType.next.ToString()));
            builder.AddAttribute(20, "style", plainStyle);
            builder.AddAttribute(21, "value", ">");
            builder.AddAttribute(22, "id", "next");
            builder.CloseElement();

            builder.CloseElement();
        }

        protected void NextPage()
        {
            // With a TableCount of 0 or 1, the page is not changed and only a re-render is
            // requested.
            if (TableCount > 1)
            {
                // Stops on the last page: at page 3 with 10 per page, 30 items already cover a
                // TableCount of 25.
                if (TableCount <= (CurPage * itemPerPage))
                    return;
                CurPage++;
            }
            StateHasChanged();
        }

        protected void PrevPage()
        {
            // Page 1 is the lowest page, and this path returns without requesting a re-render.
            if (CurPage < 2)
            {
                return;
            }
            CurPage--;
            StateHasChanged();
        }

        protected void ShowPage(int pageNo)
        {
            CurPage = pageNo;
            StateHasChanged();
        }

        /// <summary>
        /// Compares enum names as strings. Previous is disabled on page 1, and next uses the same
        /// last-page test as NextPage.
        /// </summary>
        private bool IsButtonDisabled(string buttonType)
        {
            if (buttonType == ButtonType.previous.ToString() && (CurPage < 2))
            {
                return true;
            }
            else if (buttonType == ButtonType.next.ToString() && (TableCount <= (CurPage * itemPerPage)))
            {
                return true;
            }
            return false;
        }

        public enum ButtonType
        {
            previous,
            next
        }
    }
}
