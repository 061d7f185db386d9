// The controllers of the MediaProtect dashboards: the request log viewer and the indexer.
angular.module("umbraco")
    .factory("mediaProtectResource", function ($http) {
        var api = "/umbraco/backoffice/MediaProtect/";
        return {
            // The back-office texts of the signed-in user's language, by key.
            labels: function () {
                return $http.get(api + "MediaProtectLocalizationApi/Initialize").then(function (response) {
                    var labels = {};
                    angular.forEach(response.data.items, function (item) {
                        labels[item.key] = item.value;
                    });
                    return labels;
                });
            },
            getLog: function (searchTerm, currentPage) {
                return $http.get(api + "MediaProtectLogApi/GetAll", { params: { searchTerm: searchTerm || "", currentPage: currentPage } });
            },
            exportLog: function () {
                return $http.get(api + "MediaProtectLogApi/Export", { responseType: "blob" });
            },
            clearLog: function () {
                return $http.post(api + "MediaProtectLogApi/ClearLog");
            },
            indexStatus: function () {
                return $http.get(api + "MediaProtectIndexApi/Status");
            },
            rebuildIndex: function () {
                return $http.post(api + "MediaProtectIndexApi/Rebuild");
            }
        };
    })
    .controller("MediaProtect.LogDashboardController", function ($scope, $window, mediaProtectResource) {
        $scope.labels = {};
        $scope.searchTerm = "";
        $scope.model = { currentPage: 1 };

        $scope.load = function (page) {
            mediaProtectResource.getLog($scope.searchTerm, page).then(function (response) {
                $scope.model = response.data;
            });
        };

        $scope.search = function () {
            $scope.load(1);
        };

        $scope.refresh = function () {
            $scope.load($scope.model.currentPage);
        };

        // The CSV is saved under the name the x-filename header gives.
        $scope.exportLog = function () {
            mediaProtectResource.exportLog().then(function (response) {
                var link = $window.document.createElement("a");
                link.href = $window.URL.createObjectURL(response.data);
                link.download = response.headers("x-filename");
                $window.document.body.appendChild(link);
                link.click();
                $window.document.body.removeChild(link);
            });
        };

        $scope.clearLog = function () {
            if ($window.confirm($scope.model.deleteLogMessage)) {
                mediaProtectResource.clearLog().then(function () {
                    $scope.load(1);
                });
            }
        };

        mediaProtectResource.labels().then(function (labels) {
            $scope.labels = labels;
        });
        $scope.load(1);
    })
    .controller("MediaProtect.IndexerDashboardController", function ($scope, mediaProtectResource) {
        $scope.labels = {};
        $scope.model = {};

        mediaProtectResource.labels().then(function (labels) {
            $scope.labels = labels;
        });
        mediaProtectResource.indexStatus().then(function (response) {
            $scope.model = response.data;
        });

        $scope.rebuild = function () {
            $scope.rebuilding = true;
            mediaProtectResource.rebuildIndex().then(function (response) {
                $scope.model = response.data;
                $scope.rebuilding = false;
            });
        };
    });
