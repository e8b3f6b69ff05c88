// Loads the page again after a new version was deployed.
export function refresh() {
    location.reload();
}
