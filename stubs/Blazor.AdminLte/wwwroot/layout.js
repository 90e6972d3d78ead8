// Stand-in for Blazor.AdminLte's layout script. AdminLTE sizes its layout when the page has loaded, before Blazor
// renders the layout; ContentWrapper asks AdminLTE's own Layout plugin again once it is on the page.
export function fixLayoutHeight() {
    $('body').Layout('fixLayoutHeight');
}
