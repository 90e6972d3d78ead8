// The program's own functions that the Blazor components call through IJSRuntime.

// Devices page: serial ports are there. The native program opens them itself (System.IO.Ports), not through Web Serial.
window.isNavigator = () => true;

// Fit test, people and validation tables (id "datatable") get the DataTables look. The components page, sort and
// search the rows themselves, so DataTables does none of that and leaves the rows Blazor renders in place.
window.initDataTables = () => {
    $.fn.dataTable.ext.errMode = 'none';
    $('table[id="datatable"]').each(function () {
        if (!$.fn.dataTable.isDataTable(this)) {
            $(this).DataTable({
                paging: false, searching: false, ordering: false, info: false, autoWidth: false,
                drawCallback: function () { $(this).find('td.dataTables_empty').parent().remove(); }
            });
        }
    });
};

// Multiselects over a <select multiple>: each change is sent to the component's [JSInvokable] SelectionChanged as
// the selected values. The list is rebuilt whenever Blazor changes its options.
function initMultiselectOn(id, dotnet, search) {
    const select = document.getElementById(id);
    if (!select) return;
    $(select).multiselect({
        buttonWidth: '100%', maxHeight: 300, enableCaseInsensitiveFiltering: search,
        onChange: () => dotnet.invokeMethodAsync('SelectionChanged', $(select).val() || [])
    });
    new MutationObserver(() => $(select).multiselect('rebuild'))
        .observe(select, { childList: true, subtree: true, characterData: true, attributeFilter: ['selected', 'label'] });
}
window.initMultiselect = (id, dotnet) => initMultiselectOn(id, dotnet, false);
window.initMultiselectWithSearch = (id, dotnet) => initMultiselectOn(id, dotnet, true);
window.rebuildMultiselect = id => {
    const select = document.getElementById(id);
    if (select) $(select).multiselect('rebuild');
};

// Saves the text as a file in the browser's downloads.
window.downloadCsv = (content, filename) => {
    const link = document.createElement('a');
    link.href = URL.createObjectURL(new Blob([content], { type: 'text/csv;charset=utf-8' }));
    link.download = filename;
    document.body.appendChild(link);
    link.click();
    link.remove();
    setTimeout(() => URL.revokeObjectURL(link.href), 1000);
    return true;
};

// The drawing on the canvas with this id as a PNG data URL; null when there is no such canvas.
window.makeSignatureImage = canvasId => {
    const canvas = document.getElementById(canvasId);
    return canvas && canvas.toDataURL ? canvas.toDataURL('image/png') : null;
};

// Realtime page: one line per card (by card id) of its fit factor or ambient count over time, on a log scale.
// Each batch adds one point to the cards it names; a line keeps its last maxPoints points.
const realtime = { chart: null, div: null, lines: {}, lineWidth: 3, maxPoints: 20, start: 0 };

window.realtimeLoadGraph = (mode, divId, width, height, gridColor, textColor, updateMs, background, lineWidth, maxPoints) => {
    const div = document.getElementById(divId);
    if (realtime.chart) realtime.chart.destroy();
    if (realtime.div !== div) realtime.lines = {};    // a new page: its cards add their lines again
    Object.values(realtime.lines).forEach(line => { line.data = []; line.borderWidth = lineWidth; });
    Object.assign(realtime, { div, lineWidth, maxPoints, start: Date.now() });
    const canvas = document.createElement('canvas');
    canvas.width = width;
    canvas.height = height;
    canvas.style.backgroundColor = background;
    div.replaceChildren(canvas);
    const axis = { grid: { color: gridColor }, ticks: { color: textColor } };
    realtime.chart = new Chart(canvas, {
        type: 'line',
        data: { datasets: Object.values(realtime.lines) },
        options: {
            responsive: false, animation: false, parsing: false,
            plugins: { legend: { display: false }, tooltip: { enabled: false } },
            scales: {
                x: { ...axis, type: 'linear', ticks: { ...axis.ticks, callback: value => value + ' s' } },
                y: { ...axis, type: 'logarithmic', min: 1 }
            }
        }
    });
};

function realtimeRedraw() {
    if (!realtime.chart) return;
    realtime.chart.data.datasets = Object.values(realtime.lines);
    realtime.chart.update();
}

window.realtimeAddDevice = (id, color) => {
    realtime.lines[id] = { data: [], borderColor: color, backgroundColor: color, borderWidth: realtime.lineWidth, pointRadius: 0 };
    realtimeRedraw();
};

window.realtimeShowDevice = id => {
    if (realtime.lines[id]) realtime.lines[id].hidden = false;
    realtimeRedraw();
};

window.realtimeHideDevice = id => {
    if (realtime.lines[id]) realtime.lines[id].hidden = true;
    realtimeRedraw();
};

window.realtimeBatchUpdateData = values => {
    const seconds = (Date.now() - realtime.start) / 1000;
    for (const [id, value] of Object.entries(values)) {
        const line = realtime.lines[id];
        if (!line) continue;
        line.data.push({ x: seconds, y: value });
        if (line.data.length > realtime.maxPoints) line.data.shift();
    }
};

window.realtimeUpdateGraph = () => realtimeRedraw();
